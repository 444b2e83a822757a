/*
 * Holds plain save-data containers: settings bytes, clear progress, high score tables with their
 * maps, editor bytes and saved maps. Constructors allocate every array at a size from Constants,
 * so new byte arrays start as all zeros. The saveMapData array is created empty, and its
 * SaveMapData entries must be filled separately.
 */
namespace Quarriers
{
	public class MapInfo
	{
		public byte kind;
		public byte year;
		public byte month;
		public byte day;
		public byte hour;
		public byte minute;
	}

	public class SaveConfig
	{
		public byte language;
		public byte seVolume;
		public byte bgmVolume;
		public byte bgmNo;
		public byte fallAnimation;
	}

	public class ClearInfo
	{
		public byte[] tutorial;
		public byte alpha;
		public byte beta;
		public byte gamma;
		public byte delta;
		public byte[] extra;
		public byte[] reserve;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ClearInfo()
		{
			tutorial = new byte[Constants.tutorialSize];
			extra = new byte[Constants.extraSize];
			reserve = new byte[Constants.reserveSize];
		}
	}

	class SaveMapData
	{
		public MapInfo info;
		public byte[] mapData;

		public SaveMapData()
		{
			info = new MapInfo();
			mapData = new byte[Constants.highScoreMapSize];
		}
	}

	class SaveData
	{
		public SaveConfig config;
		public ClearInfo clearInfo;
		public HighScoreLine[,,] highScoreLines;
		public byte[, , ,] highScoreMap;
		public byte[] editData;                 //3456(最大)
		public SaveMapData[] saveMapData;
		public SaveData()
		{
			config = new SaveConfig();
			clearInfo = new ClearInfo();
			// Both high score arrays are sized 2 by 4 by 5, and highScoreMap adds one map of
			// highScoreMapSize bytes per entry.
			highScoreLines = new HighScoreLine[2, 4, 5];
			highScoreMap = new byte[2, 4, 5, Constants.highScoreMapSize];
			editData = new byte[Constants.editDataTotalSize];
			saveMapData = new SaveMapData[Constants.mapDataSize];
		}
	}
}
