/*
 * Keeps a list of level-data versions. Each version lists level indices whose saved progress is
 * reset for players whose stored LevelVersion is older. Setup rebuilds the list and returns the
 * newest id, which LevelDefine uses to choose its data file. Check clears the matching "LevelPass"
 * characters and "LevelRecord_" scores, then stores the newest version id.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelVersionUpdate  {

	class Version
	{
		public int versionId;
		public int[] levelIds;
		

		public Version(int vid)
		{
			versionId = vid;
		}
	}

	static List<Version> vers = new List<Version>();

	public static int Setup()
	{	
		vers.Clear();

		Version ver1 = new Version(1);
		ver1.levelIds = new int[]{4,5,9,11,16,17,21,24,25,26,28,32,33,35,37,38,40,42,43,44,45,46,47,48,51,61,67};
		vers.Add(ver1);
		return vers[vers.Count-1].versionId;
	}
	public static bool Check()
	{
		Setup();
		string pass = UnityEngine.PlayerPrefs.GetString("LevelPass", "0000000000000000000000000000000000000000000000000000000000000000000000");
		int ver = UnityEngine.PlayerPrefs.GetInt("LevelVersion", 0);

		char[] chars = pass.ToCharArray();

		int verNew = ver;
		bool dirty = false;
		for(int i=0; i<vers.Count; ++i)
		{
			if(vers[i].versionId>ver)
			{
				verNew = vers[i].versionId;

				foreach(int idx in vers[i].levelIds)
				{
					// Only levels whose character is above '0' count as passed; only those are
					// reset and unlock the achievement.
					if(chars[idx]>'0')
					{
						dirty = true;
						chars[idx]= '0';
						string recordKey = "LevelRecord_" + idx.ToString();
						UnityEngine.PlayerPrefs.SetInt(recordKey, 0);



						Achivement.Unlock(AchivementType.OldPlayer);
					}
				}
			}
		}

		if(dirty)
		{
			UnityEngine.PlayerPrefs.SetString("LevelPass", new string(chars));

		}
		UnityEngine.PlayerPrefs.SetInt("LevelVersion", verNew);
		return dirty;
	}


}
