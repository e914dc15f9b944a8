/*
 * Holds a dungeon's saved progress: its location key, best star rating and per-vocation clear
 * counts, with XML reading and writing for each. DungeonSave owns a dictionary of
 * DungeonVocationSave keyed by vocation. It keeps m_allClears as the sum of their clears,
 * rebuilding it on parse and raising it with each IncrementClears. Parsing returns null on any
 * name, version or required-attribute failure rather than a partial object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Xml;
using QuareVia;

namespace Dungeon
{
	/// <summary>
	/// Clear count for one vocation within a dungeon, written as a single vocation element.
	/// </summary>
	public class DungeonVocationSave
	{
		private const int SAVE_VERSION_LATEST = 1;
		
		private string m_key;
		public int m_clears;
		
		/// <summary>
		/// Used only by ParseXml, which then fills the fields from attributes.
		/// </summary>
		private DungeonVocationSave()
		{
			m_key = string.Empty;
			m_clears = 0;
		}
		
		public DungeonVocationSave(string key)
		{
			m_key = key;
			m_clears = 0;
		}
		
		public DungeonVocationSave(DungeonVocationSave copy)
		{
			m_key = copy.m_key;
			m_clears = copy.m_clears;
		}
		
		public string key
		{
			get
			{
				return m_key;
			}
		}
		
		public int clears
		{
			get
			{
				return m_clears;
			}
		}
		
		/* SAVE V1 -
		<vocation version="1" key="Mage" clears="3" />
		- SAVE V1 */
		
		public XmlElement GetXml(XmlDocument xmlDoc)
		{
			XmlElement xmlElem = xmlDoc.CreateElement("vocation");
			
			XmlHelper.SetAttribute(xmlDoc, xmlElem, "version", SAVE_VERSION_LATEST.ToString());
			XmlHelper.SetAttribute(xmlDoc, xmlElem, "key", key);
			XmlHelper.SetAttribute(xmlDoc, xmlElem, "clears", clears.ToString());
			
			return xmlElem;
		}
		
		/// <summary>
		/// Accepts only version 1. A wrong element name, a wrong version, or a missing key or
		/// clears attribute returns null, and DungeonSave.ParseXml then fails as a whole.
		/// </summary>
		public static DungeonVocationSave ParseXml(XmlElement xmlVocation)
		{
			DungeonVocationSave obj = new DungeonVocationSave();
			
			if (xmlVocation.Name != "vocation")
			{
				Debug.LogError("DungeonClearSave name mismatch: " + xmlVocation.Name + " != vocation");
				return null;
			}
			
			int version;
			if (!XmlHelper.GetAttributeInt(xmlVocation, "version", out version) || (version != SAVE_VERSION_LATEST))
			{
				Debug.LogError("DungeonClearSave version mismatch: " + version + " != " + SAVE_VERSION_LATEST);
				return null;
			}
			
			if (!XmlHelper.GetAttributeString(xmlVocation, "key", out obj.m_key))
			{
				return null;
			}
			
			if (!XmlHelper.GetAttributeInt(xmlVocation, "clears", out obj.m_clears))
			{
				return null;
			}
			
			return obj;
		}
		
		public void IncrementClears()
		{
			m_clears++;
		}
	}
	
	public class DungeonSave
	{
		/// <summary>
		/// Version 2 adds the vocations element. Version 1 saves still load, with no vocations and
		/// zero clears, and are written back as version 2.
		/// </summary>
		private const int SAVE_VERSION_LATEST = 2;
		private const int SAVE_VERSION_CONVERT = 1;
		
		private string m_key;
		private int m_stars;
		/// <summary>
		/// Not written to XML; it is rebuilt from the vocation clears on parse and kept in step by
		/// IncrementClears.
		/// </summary>
		private int m_allClears;
		
		private Dictionary<string, DungeonVocationSave> m_vocations = new Dictionary<string, DungeonVocationSave>();
		
		public DungeonSave()
		{
		}
		
		public DungeonSave(string newLocation, int newStars)
		{
			m_key = newLocation;
			m_stars = newStars;
		}
		
		/// <summary>
		/// Deep copy: each vocation entry is copied, so changes to one save don't reach the other.
		/// </summary>
		public DungeonSave(DungeonSave copy)
		{
			m_key = copy.m_key;
			m_stars = copy.m_stars;
			
			m_vocations = new Dictionary<string, DungeonVocationSave>();
			foreach (DungeonVocationSave vocationSave in copy.m_vocations.Values)
			{
				m_vocations.Add(vocationSave.key, new DungeonVocationSave(vocationSave));
			}
			
			m_allClears = copy.m_allClears;
		}
		
		public string location
		{
			get
			{
				return m_key;
			}
		}
		
		// NOTE: This is ratings as stars (3 star = 3)
		public int stars
		{
			get
			{
				return m_stars;
			}
		}
		
		public int allClears
		{
			get
			{
				return m_allClears;
			}
		}
		
		/* SAVE V2 -
		<dungeon version="2" location="Academy" stars="2">
			<vocations>
				<vocation version="1" key="Mage" clears="3" />
				<vocation version="1" key="Druid" clears="5" />
				<vocation version="1" key="Brute" clears="0" />
			</vocations>
		</dungeon>
		- SAVE V2 */
		
		public XmlElement GetXml(XmlDocument xmlDoc)
		{
			XmlElement xmlElem = xmlDoc.CreateElement("dungeon");
			
			XmlHelper.SetAttribute(xmlDoc, xmlElem, "version", SAVE_VERSION_LATEST.ToString());
			XmlHelper.SetAttribute(xmlDoc, xmlElem, "location", location);
			XmlHelper.SetAttribute(xmlDoc, xmlElem, "stars", stars.ToString());

			XmlElement xmlVcs = XmlHelper.AppendElement(xmlDoc, xmlElem, "vocations");
			foreach (DungeonVocationSave vocationSave in m_vocations.Values)
			{
				xmlVcs.AppendChild(vocationSave.GetXml(xmlDoc));
			}
			
			return xmlElem;
		}
		
		public static DungeonSave ParseXml(XmlElement xmlDungeon)
		{
			DungeonSave obj = new DungeonSave();
			obj.m_allClears = 0;
			
			if (xmlDungeon.Name != "dungeon")
			{
				Debug.LogError("DungeonSave name mismatch: " + xmlDungeon.Name + "!=dungeon");
				return null;
			}
			
			int version;
			if (!XmlHelper.GetAttributeInt(xmlDungeon, "version", out version) || ((version != SAVE_VERSION_LATEST) && (version != SAVE_VERSION_CONVERT)))
			{
				Debug.LogError("DungeonSave version mismatch: " + version + " != " + SAVE_VERSION_LATEST + " or " + SAVE_VERSION_CONVERT);
				return null;
			}
			
			if (!XmlHelper.GetAttributeString(xmlDungeon, "location", out obj.m_key))
			{
				return null;
			}
			
			if (!XmlHelper.GetAttributeInt(xmlDungeon, "stars", out obj.m_stars))
			{
				return null;
			}
			
			if (version == SAVE_VERSION_LATEST)
			{
				XmlElement xmlVocations;
				if (!XmlHelper.GetElement(xmlDungeon, "vocations", out xmlVocations))
				{
					return null;
				}
				obj.m_vocations = new Dictionary<string, DungeonVocationSave>();
				
				// Any child that isn't an element, such as a comment or text node, fails the whole
				// parse.
				foreach (XmlNode xmlNode in xmlVocations.ChildNodes)
				{
					if ((xmlNode == null) || !(xmlNode is XmlElement))
					{
						Debug.LogError("DungeonSave vocation element invalid: " + xmlNode.Name);
						return null;
					}
					
					DungeonVocationSave vocationSave = DungeonVocationSave.ParseXml(xmlNode as XmlElement);
					if (vocationSave == null)
					{
						return null;
					}
					
					// The first entry for a key wins; later duplicates are logged and are neither
					// stored nor counted toward allClears.
					if (!obj.m_vocations.ContainsKey(vocationSave.key))
					{
						obj.m_vocations.Add(vocationSave.key, vocationSave);
						obj.m_allClears += vocationSave.clears;
					}
					else
					{
						Debug.LogError("DungeonSave vocation duplicate: " + vocationSave.key);
					}
				}
			}
			
			return obj;
		}
		
		/// <summary>
		/// Keeps the best rating: a save at 2 stars stays at 2 after a 1-star run and becomes 3
		/// after a 3-star run.
		/// </summary>
		public void UpdateStars(int stars)
		{
			if (m_stars < stars)
			{
				m_stars = stars;
			}
		}
		
		/// <summary>
		/// An unseen vocation gets a new entry starting at 0, so its first clear leaves it at 1;
		/// allClears rises by one either way.
		/// </summary>
		public void IncrementClears(string vocation)
		{
			DungeonVocationSave vocationSave;
			if (!m_vocations.ContainsKey(vocation))
			{
				vocationSave = new DungeonVocationSave(vocation);
				m_vocations.Add(vocationSave.key, vocationSave);
			}
			else
			{
				vocationSave = m_vocations[vocation];
			}
			
			vocationSave.IncrementClears();
			m_allClears++;
		}
	}
}
