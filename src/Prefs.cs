/*
 * Keeps the player's saved settings and counters as a scene singleton and reads them through
 * Instance. It also serves as a DataBehaviour that packs the list of finished daily challenges
 * into a byte buffer and merges such a buffer back. fill writes a 4-byte count and then one 4-byte
 * index per challenge, using BitConverter's byte order. length reports that size. sync reads the
 * same layout and marks each index done through markDone, which skips duplicates.
 */
using Cloud;
using UnityEngine;

public class Prefs : DataBehaviour
{
	public PlayerPreferenceFloat pref_volGlob;
	public PlayerPreferenceFloat pref_volMus;
	public PlayerPreferenceFloat pref_volSfx;

	public PlayerPreference pref_levelsProgress;

	public PlayerPreferenceArrayInt pref_tutoDone;

	public PlayerPreferenceDateTime pref_installDate;
	public PlayerPreferenceDateTime pref_lastDayPlayed;

	public PlayerPreference pref_nbLaunch;

	public PlayerPreference pref_lastLevelWithHint;

	public PlayerPreference pref_dailyChallengeDone_indices_length;
	public PlayerPreferenceArrayBool pref_dailyHintAlreadyAsked;

	public PlayerPreferenceArrayIntPackaged pref_dailyChallengeDone;
    public PlayerPreferenceArrayIntPackaged pref_dailyChallengeDone_indices;

    [Header("Leaderboards")]
	public PlayerPreference pref_nbLvlsDone;

	[Header("Achievements")]
    public PlayerPreference pref_nbVictoriesInARow;
	public PlayerPreference pref_maxNbVictoriesInARow;
	public PlayerPreference pref_nbMixColorsForTarget;
	public PlayerPreference pref_nbHintUsed;
	public PlayerPreference pref_nbPuzzleDone;
	public PlayerPreference pref_nb7x7Done;
	public PlayerPreference pref_nbFirstTimer;
	public PlayerPreference pref_nbLvlDoneWith1Loop;
	public PlayerPreference pref_nb8x8Done;
	public PlayerPreference pref_nbMix3ColorsForTarget;
	public PlayerPreference pref_nb9x9Done;
	public PlayerPreference pref_nbLvlDoneWith2Loops;
	public PlayerPreference pref_allLvlsDone;

	private static Prefs instance = null;
	public static Prefs Instance
	{
		get
		{
			if(instance == null)
			{
				instance = FindObjectOfType<Prefs>();
			}
			return instance;
		}
	}

	private void Awake()
	{
		//check si l'instance existe deja OU si le manager existait deja dans la scène
		if( instance != null && instance != this)
		{
			// A second copy removes both its component and its GameObject, so the first instance
			// stays the one Instance returns.
			Destroy(this);
			Destroy(gameObject);
		}
		else
		{
			instance = this;
			DontDestroyOnLoad( this );
		}
	}

	public override int length()
	{
		// The 4-byte count comes first, then 4 bytes per index: three finished challenges give 3 *
		// 4 + 4 = 16 bytes.
		return Instance.pref_dailyChallengeDone_indices_length.val * 4 + 4;        // Not 0
	}

    public override void fill(byte[] data, int start)
	{
		int length = Instance.pref_dailyChallengeDone_indices_length.val;

		byte[] bytes = System.BitConverter.GetBytes(length);
		foreach(byte b in bytes)
		{
			data[start++] = b;
		}

		for (int i = 0; i < length; ++i)
		{
			bytes = System.BitConverter.GetBytes(Instance.pref_dailyChallengeDone_indices[i]);
			foreach (byte b in bytes)
			{
				data[start++] = b;
			}
		}
	}

    public override void sync(byte[] data, int start, int size, DataVersion exVersion)
	{
		if (data == null || start < 0 || size < 4 || data.Length - start < 4)
		{
			return;
		}

		int nbIndices = System.BitConverter.ToInt32(data,start); start += 4;
		// Limits the count to what both the declared size and the remaining array can hold. For
		// example, size 10 with 20 bytes left gives min(6, 20) / 4 = 1 index.
		int maxIndices = System.Math.Min(size - 4, data.Length - start) / 4;
		nbIndices = System.Math.Min(nbIndices, maxIndices);
		for (int i = 0; i < nbIndices; ++i)
		{
			int v = System.BitConverter.ToInt32(data, start);
			if (v >= 0)
			{
				// Passes false so that merged entries do not add to the levels-done counter; an
				// index that is already marked is ignored by markDone.
				markDone(v, false);
			}
			start += 4;
		}
	}

	public void markDone(int lvlID, bool incrLvlDone)
	{
		// Only a level still at 0 is counted, so marking the same level twice appends its index
		// only once.
		if (Instance.pref_dailyChallengeDone[lvlID] == 0)
		{
			Instance.pref_dailyChallengeDone[lvlID]++;
			Instance.pref_dailyChallengeDone_indices[Instance.pref_dailyChallengeDone_indices_length.val] = lvlID;
			Instance.pref_dailyChallengeDone_indices_length.val++;
			if(incrLvlDone) Instance.pref_nbLvlsDone.val++;
		}
	}

    public override void register_onchange(System.Action onchange)
	{
		// markDone raises the length preference, so registered handlers run each time a new
		// challenge is recorded.
		Instance.pref_dailyChallengeDone_indices_length.addOnChange(onchange);
	}
}
