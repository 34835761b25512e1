/*
 * Holds the saved progress. The constructor reads each value from PlayerPrefs, falling back to 0,
 * and save writes the values back under the same keys without flushing them.
 */
using UnityEngine;

//---------------------------------------------------------------------------------

public class SavedData
{
	public int mActStage;
	public int mFingerLost;
	public int mSkin;
	public int mPlayedSec;
	// one bit a won stage
	long mBits;

	public SavedData()
	{
		mActStage = PlayerPrefs.GetInt( "ActStage", 0 );
		mFingerLost = PlayerPrefs.GetInt( "FingerLost", 0 );
		mSkin = PlayerPrefs.GetInt( "Skin", 0 );
		mPlayedSec = PlayerPrefs.GetInt( "PlayedSec", 0 );
		// The won-stage bits are stored as a decimal string, because PlayerPrefs has no 64-bit
		// integer.
		mBits = long.Parse( PlayerPrefs.GetString( "Bits", "0" ) );
	}

	public void save()
	{
		PlayerPrefs.SetInt( "ActStage", mActStage );
		PlayerPrefs.SetInt( "FingerLost", mFingerLost );
		PlayerPrefs.SetInt( "Skin", mSkin );
		PlayerPrefs.SetInt( "PlayedSec", mPlayedSec );
		PlayerPrefs.SetString( "Bits", mBits.ToString() );
	}

	public bool isBit( int aBit )
	{
		// Bit n is mask 1L << n, so stage 3 tests 8.
		return ( mBits & ( 1L << aBit ) ) != 0;
	}

	public void setBit( int aBit )
	{
		mBits |= 1L << aBit;
	}
}
