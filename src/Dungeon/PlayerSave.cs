/*
 * Holds a player's identity, experience, owned items and ready slots as plain strings and save
 * records, and converts them to and from a player XML element. Create fills it from game data,
 * GetXml always writes the latest version, and ParseXml reads either that or the older layout,
 * building ready slots for the old one. CalculateLevel derives the level from experience through
 * the vocation data.
 */
using UnityEngine;

using System.Xml;
using System.Collections.Generic;

using QuareVia;

namespace Dungeon
{
    // ########################################################################
    public class PlayerSave
    {
    public enum Equip { NONE = 0, VOCATION }
    
    /// <summary>
    /// Used whenever a name is null or empty, both on creation and on parse.
    /// </summary>
    public const string PLAYER_NAME_DEFAULT = "Hobart the Loser";
    public string playerName;
    public string lineage;
    public string sex;
    public string hand;
    public string vocation;
    public int experience;
    public List<PlunderSave> plunders;
    public List<ReadySave> readied;


    /// <summary>
    /// Stores lineage and vocation by name and sex and hand as enum text, so the save holds only
    /// strings.
    /// </summary>
    public static PlayerSave Create(string name, LineageData lineage, VocationData vocation, BipedModel.Sex sex, BipedModel.Hand hand, int experience, List<PlunderSave> equipment, List<ReadySave> readied)
    {
        return new PlayerSave()
        {
            playerName = !string.IsNullOrEmpty(name) ? name : PLAYER_NAME_DEFAULT,
            lineage = lineage.name,
            sex = sex.ToString(),
            hand = hand.ToString(),
            vocation = vocation.name,
            experience = experience,
            plunders = equipment,
            readied = readied
        };
    }
    
    /// <summary>
    /// Version 2 has a readied element; version 1 kept skills in their own elements and is
    /// converted on load.
    /// </summary>
    private const int SAVE_VERSION_LATEST = 2;
    private const int SAVE_VERSION_CONVERT = 1;
    /// <summary>
    /// Writes scalar fields as attributes, then a plunders child and a readied child; both lists
    /// must be non-null.
    /// </summary>
    public XmlElement GetXml(XmlDocument xmlDoc)
    {
        XmlElement xmlPlayer = xmlDoc.CreateElement("player");
        XmlHelper.SetAttribute(xmlDoc, xmlPlayer, "version", SAVE_VERSION_LATEST.ToString());
        XmlHelper.SetAttribute(xmlDoc, xmlPlayer, "name", playerName);
        XmlHelper.SetAttribute(xmlDoc, xmlPlayer, "lineage", lineage);
        XmlHelper.SetAttribute(xmlDoc, xmlPlayer, "sex", sex);
        XmlHelper.SetAttribute(xmlDoc, xmlPlayer, "hand", hand);
        XmlHelper.SetAttribute(xmlDoc, xmlPlayer, "vocation", vocation);
        XmlHelper.SetAttribute(xmlDoc, xmlPlayer, "experience", experience.ToString());

        XmlElement xmlPlunders = XmlHelper.AppendElement(xmlDoc, xmlPlayer, "plunders");
        foreach(PlunderSave plunder in plunders)
        { xmlPlunders.AppendChild(plunder.GetXml(xmlDoc, "plunder")); }

        XmlElement xmlReady = XmlHelper.AppendElement(xmlDoc, xmlPlayer, "readied");
        foreach(ReadySave ready in readied)
        { xmlReady.AppendChild(ready.GetXml(xmlDoc, "ready")); }
        return xmlPlayer;
    }
    
    /// <summary>
    /// Returns null when the root name, version, any required attribute or any child entry is bad;
    /// only the name is optional.
    /// </summary>
    public static PlayerSave ParseXml(XmlElement xmlPlayer)
    {
        PlayerSave save = new PlayerSave();
        if(xmlPlayer.Name != "player")
        {
            Debug.LogError("PlayerSave root name mismatch: " + xmlPlayer.Name + "!=player");
            return null;
        }
        int version;
        if(!XmlHelper.GetAttributeInt(xmlPlayer, "version", out version))
        {
            Debug.LogError("PlayerSave version missing: " + xmlPlayer.Name);
            return null;
        }
        if(version != SAVE_VERSION_LATEST && version != SAVE_VERSION_CONVERT)
        {
            Debug.LogError("PlayerSave version mismatch: " + version + " != " + SAVE_VERSION_LATEST + " or " + SAVE_VERSION_CONVERT);
            return null;
        }
        // A missing or empty name falls back to the default instead of failing the parse.
        if(!XmlHelper.GetAttributeString(xmlPlayer, "name", out save.playerName) || string.IsNullOrEmpty(save.playerName))
        { save.playerName = PLAYER_NAME_DEFAULT; }
        if(!XmlHelper.GetAttributeString(xmlPlayer, "lineage", out save.lineage))
        { return null; }
        if(!XmlHelper.GetAttributeString(xmlPlayer, "sex", out save.sex))
        { return null; }
        if(!XmlHelper.GetAttributeString(xmlPlayer, "hand", out save.hand))
        { return null; }
        if(!XmlHelper.GetAttributeString(xmlPlayer, "vocation", out save.vocation))
        { return null; }
        if(!XmlHelper.GetAttributeInt(xmlPlayer, "experience", out save.experience))
        { return null; }

        XmlElement xmlPlunders;
        if(!XmlHelper.GetElement(xmlPlayer, "plunders", out xmlPlunders))
        { return null; }
        save.plunders = new List<PlunderSave>();
        foreach(XmlNode xmlNode in xmlPlunders.ChildNodes)
        {
            // Any non-element child, such as an XML comment node, fails the whole parse.
            if(xmlNode == null || !(xmlNode is XmlElement))
            {
                Debug.LogError("PlayerSave plunder element invalid: " + xmlNode.Name);
                return null;
            }
            PlunderSave plunder = PlunderSave.ParseXml(xmlNode as XmlElement, "plunder");
            if(plunder == null)
            { return null; }
            save.plunders.Add(plunder);
        }
        
        save.readied = new List<ReadySave>();
        // Version 2 requires the readied element; version 1 has none and is converted below.
        if(version == SAVE_VERSION_LATEST)
        {
            XmlElement xmlReadied;
            if(!XmlHelper.GetElement(xmlPlayer, "readied", out xmlReadied))
            { return null; }
            foreach(XmlNode xmlNode in xmlReadied.ChildNodes)
            {
                if(xmlNode == null || !(xmlNode is XmlElement))
                {
                    Debug.LogError("PlayerSave readied element invalid: " + xmlNode.Name);
                    return null;
                }
                ReadySave ready = ReadySave.ParseXml(xmlNode as XmlElement, "ready");
                if(ready == null)
                { return null; }
                save.readied.Add(ready);
            }
        }
        else
        {
            // Version 1 experience is rescaled by the vocation data before use.
            save.experience = VocationData.ConvertOldExperience(save.experience);
            XmlElement xmlWeakness;
            ReadySave weakReady = new ReadySave();
            if(XmlHelper.GetElement(xmlPlayer, "skillWeak", out xmlWeakness))
            { weakReady.plunder = PlunderSave.ParseXml(xmlWeakness, "skillWeak"); }
            // A skill found in the old layout is readied with auto use on; a missing one leaves an
            // empty slot with auto use off.
            weakReady.autoUse = weakReady.plunder != null;
            
            XmlElement xmlStrength;
            ReadySave strongReady = new ReadySave();
            if(XmlHelper.GetElement(xmlPlayer, "skillStrong", out xmlStrength))
            { strongReady.plunder = PlunderSave.ParseXml(xmlStrength, "skillStrong"); }
            strongReady.autoUse = strongReady.plunder != null;
            
            ReadySave scrollReady = new ReadySave() { plunder = null, autoUse = false };
            // The first saved item whose type name matches Scroll fills the third slot, with auto
            // use off.
            foreach(PlunderSave plunder in save.plunders)
            {
                if(plunder.type == typeof(Scroll).Name)
                {
                    scrollReady.plunder = plunder;
                    break;
                }
            }
            
            // Three entries are added in the order weak, strong, scroll; SetReadySaves then leaves
            // the fourth slot empty.
            save.readied.Add(weakReady);
            save.readied.Add(strongReady);
            save.readied.Add(scrollReady);
        }

        return save;
    }

    /// <summary>
    /// Passes fresh, throwaway attributes and equipment list, so only the level is kept; an unknown
    /// vocation gives 0.
    /// </summary>
    public int CalculateLevel()
    {
        VocationData vocationData = VocationData.GetVocation(vocation);
        int level = 0;
        if(vocationData != null)
        {
            List<Plunder> equipped = new List<Plunder>();
            Attributes attributes = new Attributes();
            level = vocationData.GetLevelFromExperience(experience, attributes, ref equipped);
        }
        else
        { Debug.LogError("Save level vocation missing: " + playerName); }
        return level;
    }
    }
}
