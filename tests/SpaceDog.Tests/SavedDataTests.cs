/*
 * Checks IntEncrypt and StringEncrypt against the test's own PlayerPrefs file: saved values
 * survive a quit and restart, an edit made straight to PlayerPrefs makes the read fall back to the
 * default, and wrappers made with false never write to PlayerPrefs.
 */
using UnityEngine;
using Xunit;

// IntEncrypt, StringEncrypt
public class SavedDataTests : GameTest
{
	[Fact]
	public void SavedDataProtection ()
	{
		DataControl.Init ();
		DataControl.BestScore = 42;
		DataControl.SetUsableCharacter (7);
		Assert.True (Host.RunUntil (DataControl.IsRegistUID));
		string uid = DataControl.UID;
		// Quit and Restart keep the PlayerPrefs file, so the best score, character 7 and UID all
		// come back.
		Host.Quit ();
		Restart ();
		Assert.Equal (42, DataControl.BestScore);
		Assert.True (DataControl.GetUsableCharacter (7));
		Assert.Equal (uid, DataControl.UID);
	}

	[Fact]
	public void ATamperedIntReadsBackAsItsDefault ()
	{
		new IntEncrypt (5, "points", true).Set (300);
		Assert.Equal (300, new IntEncrypt (5, "points", true).Get ());
		// Adding 1 to the stored points_1 entry makes the read return the default 5. A wrapper
		// with default 0 then also reads 5, so the value left stored after that read is a valid 5.
		PlayerPrefs.SetInt ("points_1", PlayerPrefs.GetInt ("points_1") + 1);
		IntEncrypt tampered = new IntEncrypt (5, "points", true);
		Assert.Equal (5, tampered.Get ());
		Assert.Equal (5, new IntEncrypt (0, "points", true).Get ());
	}

	[Fact]
	public void ATamperedStringReadsBackAsItsDefault ()
	{
		new StringEncrypt ("0", "uid", true).Set ("123456");
		Assert.Equal ("123456", new StringEncrypt ("0", "uid", true).Get ());
		// Overwriting the stored uid by hand makes the read return the default "0".
		PlayerPrefs.SetString ("uid", "999999");
		Assert.Equal ("0", new StringEncrypt ("0", "uid", true).Get ());
	}

	[Fact]
	public void UnsavedValuesStartAtTheirDefault ()
	{
		// With false, the value lives only in the wrapper: a new wrapper reads its default, and no
		// key is written.
		new IntEncrypt (0, "isOpen", false).Set_Bool (true);
		Assert.False (new IntEncrypt (0, "isOpen", false).Get_Bool ());
		Assert.False (PlayerPrefs.HasKey ("isOpen_1"));
		StringEncrypt unsaved = new StringEncrypt ("0", "name", false);
		unsaved.Set ("Ann");
		Assert.Equal ("Ann", unsaved.Get ());
		Assert.False (PlayerPrefs.HasKey ("name"));
	}
}
