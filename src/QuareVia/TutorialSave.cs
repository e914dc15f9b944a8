/*
 * Keeps the set of completed tutorial names in a static instance and saves it as XML in the app's
 * persistent data folder. LoadSaveFile replaces the instance with the parsed file, or leaves it
 * null on any failure. AddComplete creates the instance if needed and rewrites the whole file only
 * when the name is new. ClearSaveFile empties the set, rewrites the file and turns tutorials back
 * on. Each completed name is written as an empty child element named after the tutorial.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

namespace QuareVia
{
	public class TutorialSave
	{
		public const string FILE_NAME = "tutorials.txt";

		private const int SAVE_VERSION_LATEST = 2;
		private const string XML_ROOT_ELEMENT = "tutorials";
		private const string XML_COMPLETED_ELEMENT = "completed";

		private static TutorialSave s_tutorialSave = null;

		/// <summary>
		/// Each key and value are the same name; the dictionary serves only as a set.
		/// </summary>
		public Dictionary<string, string> completed;

		public bool isClear { get { return completed == null || completed.Count == 0; } }

		private XmlElement GetXml(XmlDocument xmlDoc)
		{
			XmlElement tutorialsXml = xmlDoc.CreateElement(XML_ROOT_ELEMENT);

			// ParseXml rejects any version other than this exact value, so changing the constant
			// makes older files unreadable.
			XmlHelper.SetAttribute(xmlDoc, tutorialsXml, "version", SAVE_VERSION_LATEST.ToString());

			XmlElement completedsXml = XmlHelper.AppendElement(xmlDoc, tutorialsXml, XML_COMPLETED_ELEMENT);

			foreach (string completedName in completed.Values)
			{
				// CreateElement throws for a name that is not a valid XML name, such as one with a
				// space. WriteSaveFile then catches and logs it, and no file is saved.
				completedsXml.AppendChild(xmlDoc.CreateElement(completedName));
			}

			return tutorialsXml;
		}

		private static TutorialSave ParseXml(XmlElement xmlTutorials)
		{
			// Created before validation and discarded on every early return.
			TutorialSave tutorialSave = new TutorialSave();

			if (xmlTutorials.Name != XML_ROOT_ELEMENT)
			{
				Debug.LogError("TutorialSave root name mismatch: "+xmlTutorials.Name+"!="+XML_ROOT_ELEMENT);
				return null;
			}

			int version;
			if (!XmlHelper.GetAttributeInt(xmlTutorials, "version", out version) || version != SAVE_VERSION_LATEST)
			{
				Debug.LogError("TutorialSave version mismatch: "+version+"!="+SAVE_VERSION_LATEST);
				return null;
			}

			XmlElement xmlCompleteds;
			if (!XmlHelper.GetElement(xmlTutorials, XML_COMPLETED_ELEMENT, out xmlCompleteds))
			{
				// A missing completed element returns null without logging here; LoadSaveFile logs
				// the failure.
				return null;
			}

			tutorialSave.completed = new Dictionary<string, string>();
			foreach (XmlNode completedNode in xmlCompleteds)
			{
				if (completedNode == null || !(completedNode is XmlElement))
				{
					Debug.LogError("TutorialSave completed element invalid: "+completedNode.Name);
					return null;
				}
				// A duplicate name is logged and skipped, and parsing continues.
				if (!tutorialSave.completed.ContainsKey(completedNode.Name))
				{
					tutorialSave.completed.Add(completedNode.Name, completedNode.Name);
				}
				else
				{
					Debug.LogError("TutorialSave completed duplicate: "+completedNode.Name);
				}
			}

			return tutorialSave;
		}

		public static void LoadSaveFile()
		{
			string saveFilePath = Application.persistentDataPath+"/"+FILE_NAME;

			// Cleared first, so after a failed load the next AddComplete starts a new set and
			// overwrites the file with it.
			s_tutorialSave = null;

			if (FileHelper.FileExists(saveFilePath))
			{
				try
				{
					XmlDocument xmlDoc = XmlHelper.OpenDocument(saveFilePath);

					if (xmlDoc.FirstChild != null && xmlDoc.FirstChild is XmlElement)
					{
						s_tutorialSave = ParseXml(xmlDoc.FirstChild as XmlElement);

						if (s_tutorialSave == null)
						{
							Debug.LogError("Deserialize tutorial save failed");
						}
					}
				}
				catch (Exception e)
				{
					Debug.LogError("Deserialize tutorial save exception: "+e.Message);
					Debug.LogException(e);
				}
			}
		}

		public static bool AddComplete(string tutorial)
		{
			if (s_tutorialSave == null)
			{
				s_tutorialSave = new TutorialSave();
			}

			if (s_tutorialSave.InsertComplete(tutorial))
			{
				WriteSaveFile();
				return true;
			}

			return false;
		}

		public static bool CheckCompleted(string tutorial)
		{
			// With no instance, nothing counts as completed.
			return s_tutorialSave != null && s_tutorialSave.VerifyCompleted(tutorial);
		}

		public static void ClearSaveFile()
		{
			// The file is rewritten and tutorials re-enabled only when there is something to
			// clear.
			if (s_tutorialSave != null && !s_tutorialSave.isClear)
			{
				s_tutorialSave.completed.Clear();
				WriteSaveFile();
				InterfaceStack.SetTutorialDisable(false);
			}
		}

		public static void WriteSaveFile()
		{
			if (s_tutorialSave != null)
			{
				string saveFilePath = Application.persistentDataPath+"/"+FILE_NAME;

				try
				{
					XmlDocument xmlDoc = new XmlDocument();
					xmlDoc.AppendChild(s_tutorialSave.GetXml(xmlDoc));
					xmlDoc.Save(saveFilePath);
				}
				catch(Exception e)
				{
					Debug.LogError("Serialize tutorials exception: "+e.Message);
					Debug.LogException(e);
				}
			}
		}

		private bool InsertComplete(string tutorial)
		{
			// An empty name is never stored and returns false, so AddComplete writes nothing.
			if (!string.IsNullOrEmpty(tutorial))
			{
				if (completed == null)
				{
					completed = new Dictionary<string, string>();
				}
				if (!completed.ContainsKey(tutorial))
				{
					completed.Add(tutorial, tutorial);
					return true;
				}
			}
			else
			{
				Debug.LogWarning("TutorialSave add complete empty");
			}
			return false;
		}

		private bool VerifyCompleted(string tutorial)
		{
			// An empty name returns false; a warning is logged only when the set does not exist
			// yet.
			if (completed != null && !string.IsNullOrEmpty(tutorial))
			{
				return completed.ContainsKey(tutorial);
			}
			else if (completed == null)
			{
				Debug.LogWarning("TutorialSave check complete empty");
			}
			return false;
		}
	}
}
