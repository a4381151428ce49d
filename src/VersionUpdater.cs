/*
 * Shows "V. " followed by the versionName attribute, read from the second top-level node of the
 * manifest text asset.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Xml;

[RequireComponent(typeof(Text))]
public class VersionUpdater : MonoBehaviour {

	public TextAsset androidManifestXML;
	private XmlDocument xmlData;

	// Use this for initialization
	void Start () {
		xmlData = new XmlDocument();
		xmlData.LoadXml(androidManifestXML.text);

		GetComponent<Text>().text = "V. " + xmlData.ChildNodes.Item(1).Attributes["android:versionName"].Value;
	}
}
