using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using System.Linq;
using System;

namespace App
{
	/// <summary>
	/// データ
	/// </summary>
	public static class Data
	{
		/// <summary>
		/// Columns 0 to 2 hold the sheet marker, group name and key; numeric values start at column
		/// 3.
		/// </summary>
		private static readonly int HEADER_COLUMNCOUNT = 3;
		public static readonly string DATA_FILE_PATH = "GameData/"+BuildInfo.APP_ID+"Data-SJIS.txt";

		//最終更新時間
		public static DateTime LastUpdateTime = DateTime.Parse ("1900/1/1");

		//各レベルの遊泳ポイント取得データ
		public static IDictionary<string, int[]> StepDataList;

		/// <summary>
		/// Inits the load data.
		/// </summary>
		public static void Init()
		{
			// Loads the UTF8 variant of DATA_FILE_PATH by swapping SJIS for UTF8 in the name.
			string jsondata = (Resources.Load<TextAsset> (DATA_FILE_PATH.Replace("SJIS","UTF8"))).text;
			// Raw tabs are escaped so they stay inside the JSON string values; parsing turns them
			// back into the tabs rows are split on.
			UpdateGameData(jsondata.Replace("\t","\\t"));
		}
		/// <summary>
		/// Bundled data is loaded on first access to Data.
		/// </summary>
		static Data () 
		{
			Init ();
		}

		/// <summary>
		/// Updates the game data.
		/// </summary>
		/// <returns>The game data.</returns>
		/// <param name="data">Data.</param>
		public static bool UpdateGameData(byte[] data)
		{
			return UpdateGameData(AppUtil.ConvertSJISToJson(data));
		}

		/// <summary>
		/// Sets the step data list.
		/// </summary>
		/// <returns>The step data list.</returns>
		/// <param name="allData">All data.</param>
		/// <param name="start">Start.</param>
		private static int SetStepDataList(string[] allData,int start)
		{
			string name = string.Empty;
			// Skips the row at start, so data rows begin two rows after the sheet marker.
			int index = start+1;
			for (; index < allData.Length; index++) 
			{
				string[] datas = allData [index].Split ('\t');
				if (datas [0].Contains ("[[SheetName]]")) 
				{
					break;
				}

				// A blank name cell reuses the last name, e.g. rows "Enemy,1" then ",2" give keys
				// "Enemy1" and "Enemy2"; a repeated key makes Add throw.
				if (datas [1] != string.Empty) 
				{
					name = datas [1];
				}

				//ID作成
				string key = name+datas[2];

				//ステップデータリストを作成
				List<int> d = new List<int> ();
				for (int i = HEADER_COLUMNCOUNT; i < datas.Length; i++) 
				{
					int n = 0;
					// Cells that do not parse become 0.
					int.TryParse (datas [i], out n);
					d.Add (n);
				}
				//データ追加
				StepDataList.Add (key, d.ToArray ());
			}
			// Returns the row before the next marker, so the caller's loop increment lands on that
			// marker.
			return index-1;
		}
		/// <summary>
		/// Updates the game data.
		/// </summary>
		/// <returns>The game data.</returns>
		/// <param name="jsondata">Jsondata.</param>
		public static bool UpdateGameData(string jsondata)
		{
			//Json変換
			string[] allData=UnityEngine.JsonUtility.FromJson<AppUtil.JsonString>(jsondata).string_array;
			//最終更新日比較
			DateTime lastUpdateTime=DateTime.Parse(allData[0]);
			// Row 0 must parse as a date; equal or older data returns false and keeps the current
			// tables.
			if (lastUpdateTime > LastUpdateTime) {
				LastUpdateTime = lastUpdateTime;
			} else {
				return false;
			}

			//▼set LocalString
			LanguageManager.STRINGS_TABLE = new Dictionary<string, string[]>();
			StepDataList = new Dictionary<string, int[]> ();
			for (int index = 1; index < allData.Length; index++) 
			{
				if (allData[index].StartsWith("[[SheetName]]"))
				{
					switch(allData[index].Replace("[[SheetName]]",string.Empty))
					{
					case "GameData":
							index=SetStepDataList(allData, index+1);
						break;
					}
				}
			}
			// Two entries, one for each language; a sheet key with the same name would make Add
			// throw.
			LanguageManager.STRINGS_TABLE.Add("[App]SHORT_NAME",new string[2]{
				BuildInfo.APP_NAME
				,BuildInfo.APP_NAME
				});
			LanguageManager.STRINGS_TABLE.Add("[App]FULL_NAME",new string[2]{
				BuildInfo.APP_NAME
				,BuildInfo.APP_NAME
				});
			//▲set LocalString
			return true;
		}
	}
}
