/*
 * Reads the channel settings once, in the constructor, from an XML asset. Root attributes fill the
 * class-name, URL and price fields. The child elements Ads, Analytics, Product and AppConfig fill
 * the two name lists, the product table and a private key-value map. That map is read back only
 * through GetAppConfig and GetAppConfigBool.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Channel settings, read from Resources/Data/AlralioChlCfg. Class names must resolve with
/// Type.GetType; a missing file or attribute leaves the value empty, and the factory then uses the
/// default classes.
/// </summary>
public class AlralioChlCfg
{
	public class IAPProduct
	{
		public string id;
		public string payProductId;
		public float price;
	}

	public List<string> adsClassNameList = new List<string>();
	public List<string> analyticsClassNameList = new List<string>();
	public string iapClassName;
	public string shareClassName;
	public string systemUtilsClassName;
	public string chlName;
	public string appUrl;

	/// <summary>
	/// Null when the file lists no Product, so prices and ids fall back to itemsPrice and items.
	/// </summary>
	public IDictionary<string, IAPProduct> iapProducts = null;
	public float[] itemsPrice = null;
	public string iapPriceSymbol;
	public string iapPriceUnitStr;

	Dictionary<string, string> appConfig = new Dictionary<string, string>();

	public AlralioChlCfg()
	{
		XmlDocument doc = AlralioUtils.LoadFromAsset("Data/AlralioChlCfg");
		XmlElement root = doc == null ? null : doc.DocumentElement;

		chlName = AlralioUtils.ReadAttrStr(root, "chlName");
		appUrl = AlralioUtils.ReadAttrStr(root, "appUrl");
		iapClassName = AlralioUtils.ReadAttrStr(root, "iapClassName");
		shareClassName = AlralioUtils.ReadAttrStr(root, "shareClassName");
		systemUtilsClassName = AlralioUtils.ReadAttrStr(root, "systemUtilsClassName");
		iapPriceSymbol = AlralioUtils.ReadAttrStr(root, "iapPriceSymbol");
		iapPriceUnitStr = AlralioUtils.ReadAttrStr(root, "iapPriceUnitStr");

		string prices = AlralioUtils.ReadAttrStr(root, "itemsPrice");
		// itemsPrice stays null when the attribute is absent. A list like "0.99, 1.99" becomes
		// {0.99f, 1.99f} after trimming. float.Parse follows the current culture and throws on an
		// entry it cannot read, such as the empty one after a trailing comma, which stops the
		// constructor.
		if (prices != string.Empty)
		{
			string[] strs = prices.Split(',');
			itemsPrice = new float[strs.Length];
			for (int i = 0; i < strs.Length; i++)
			{
				itemsPrice[i] = float.Parse(strs[i].Trim());
			}
		}

		// Without a document only the root attributes were read, so the lists stay empty and
		// iapProducts stays null.
		if (root == null)
			return;

		// Children are read in document order, so Ads and Analytics names keep the order they
		// appear in; comments and text nodes are skipped.
		foreach (XmlNode node in root.ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element)
				continue;

			XmlElement e = (XmlElement)node;
			if (e.Name == "Ads")
			{
				adsClassNameList.Add(AlralioUtils.ReadAttrStr(e, "name"));
			}
			else if (e.Name == "Analytics")
			{
				analyticsClassNameList.Add(AlralioUtils.ReadAttrStr(e, "name"));
			}
			else if (e.Name == "Product")
			{
				IAPProduct p = new IAPProduct();
				p.id = AlralioUtils.ReadAttrStr(e, "id");
				// payProductId falls back to the product's own id when the attribute is absent.
				p.payProductId = AlralioUtils.ReadAttrStr(e, "payProductId", p.id);
				p.price = AlralioUtils.ReadAttrFloat(e, "price");
				if (iapProducts == null)
					iapProducts = new Dictionary<string, IAPProduct>();
				// Dictionary.Add throws on a repeated id, so two Product elements with the same id
				// stop the constructor.
				iapProducts.Add(p.id, p);
			}
			else if (e.Name == "AppConfig")
			{
				// The indexer overwrites, so a repeated key keeps its last value.
				appConfig[AlralioUtils.ReadAttrStr(e, "key")] = AlralioUtils.ReadAttrStr(e, "value");
			}
		}
	}

	public string GetAppConfig(string key, string def)
	{
		string v;
		if (appConfig.TryGetValue(key, out v))
			return v;
		return def;
	}

	public bool GetAppConfigBool(string key, bool def)
	{
		bool b;
		// A missing key becomes an empty string, which bool.TryParse rejects, so def is returned.
		// "true" or "False" parse in any case, while "1" or "yes" fall back to def.
		if (bool.TryParse(GetAppConfig(key, string.Empty), out b))
			return b;
		return def;
	}
}
