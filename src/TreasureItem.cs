/*
 * Builds one treasure from an XML document: the constructor stores the document, reads its fields
 * and effect lists, then pushes each effect's quantity into static TreasuresManager fields.
 * LoadData must run before LoadEffect, because LoadEffect walks the lists that LoadData fills.
 * SaveData writes the same XML back to PlayerPrefs under a key built from the id.
 */
using System.Collections.Generic;
using Global;
using UnityEngine;
using System.Xml;
using System;

public class TreasureItem : IData
{
    public int id = 0;
    public int numEffects = 0;
    /// <summary>
    /// The three effect lists are parallel: the same index describes the same effect.
    /// </summary>
    public List<string> effectDescription = new List<string>();
    public List<float> effectQuantity = new List<float>();
    public List<TreasuresManager.EFFECTS> effectType = new List<TreasuresManager.EFFECTS>();
    public string name;
    public string expressionSymbol;
    public string treasureType;
    public string color;
    public Sprite frameImage, treasureImage;

    private XmlDocument xmlInfo;

    public TreasureItem(int id, XmlDocument xml)
    {
        this.id = id;
        xmlInfo = xml;
        LoadData();
        LoadEffect();
    }

    public void LoadData()
    {
        // Walks two levels, the document's children and then their children; any element name the
        // switch does not match is ignored.
        XmlNodeList mlist = xmlInfo.ChildNodes;
        foreach (XmlNode m in mlist)
        {
            XmlNodeList elist = m.ChildNodes;
            foreach (XmlNode e in elist)
            {
                switch (e.Name)
                {
                    case "name":
                        name = e.InnerText;
                        break;
                    case "type":
                        treasureType = e.InnerText;
                        break;
                    case "color":
                        color = e.InnerText;
                        break;
                    case "id":
                        // An id element in the XML replaces the id passed to the constructor, so
                        // SaveData's key uses the XML value when one is present.
                        id = Int32.Parse(e.InnerText);
                        break;
                    case "effects":
                        XmlNodeList list = e.ChildNodes;
                        // Counts every child node of the effects element, while the loop below
                        // adds one entry per child to each list.
                        numEffects = list.Count;
                        foreach (XmlNode ex in list)
                        {
                            // Enum.Parse matches the type attribute against the enum's member
                            // names and throws ArgumentException when no member has that name.
                            effectType.Add((TreasuresManager.EFFECTS)Enum.Parse(typeof(TreasuresManager.EFFECTS), ex.Attributes["type"].Value));
                            effectQuantity.Add(float.Parse(ex.Attributes["quantity"].Value, System.Globalization.CultureInfo.InvariantCulture));
                            effectDescription.Add(ex.Attributes["description"].Value);
                        }
                        break;
                    case "expression":
                        expressionSymbol = e.InnerText;
                        break;
                    case "frameimage":
                        frameImage = GlobalVariables.GetImageByString(e.InnerText);
                        break;
                    case "treasureimage":
                        treasureImage = GlobalVariables.GetImageByString(e.InnerText);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Each effect assigns its static field rather than adding to it, so if two loaded treasures
    /// both have GOLD_QUANTITY, 0.2 then 0.5, the field ends at 0.5; effect types this treasure
    /// lacks are left untouched.
    /// </summary>
    private void LoadEffect()
    {
        for (int i = 0; i < effectType.Count; i++)
        {
            switch (effectType[i])
            {
                case TreasuresManager.EFFECTS.BOSS_LIFE:
                    TreasuresManager.BossLifeEffect = effectQuantity[i];
                    break;
                case TreasuresManager.EFFECTS.CRITIC_PROBABILITY:
                    TreasuresManager.CriticProbabilityEffect = effectQuantity[i];
                    break;
                case TreasuresManager.EFFECTS.GOLD_QUANTITY:
                    TreasuresManager.GoldQuantityEffect = effectQuantity[i];
                    break;
                case TreasuresManager.EFFECTS.TAP_DAMAGE:
                   TreasuresManager.TapDamageEffect = effectQuantity[i];                   
                   // Lets listeners refresh values that depend on tap damage as soon as it
                   // changes.
                   if(OnDPTArtifactUpdated != null){ OnDPTArtifactUpdated();}
                    break;
                case TreasuresManager.EFFECTS.DPS:
                    TreasuresManager.DPSEffect = effectQuantity[i];
                    // Crew stats are recalculated right away so the new DPS bonus takes effect.
                    GameController.UpdateCrewMemberStats();
                    break;
                case TreasuresManager.EFFECTS.CARGO_BOX_PROBABILITY:
                    TreasuresManager.BoxProbabilityEffect = effectQuantity[i];
                    break;
            }
        }
    }

    public void SaveData()
    {
        // An empty document is never written, so any value already stored under this key stays in
        // place.
        if (xmlInfo.InnerXml != string.Empty)
        {
            // With id 7 the key is GlobalConstants.TRS_ID followed by "7", and the stored value is
            // the full XML text.
            PlayerPrefs.SetString(GlobalConstants.TRS_ID + id.ToString(), xmlInfo.InnerXml);
        }
    }

    public delegate void OnDPTArtifactUpdate();
    public static event OnDPTArtifactUpdate OnDPTArtifactUpdated;
}
