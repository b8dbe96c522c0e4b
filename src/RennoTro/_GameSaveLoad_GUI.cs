/*
 * An IMGUI screen with two buttons, each saving one version-data object to its XML file. Start
 * stamps both objects with GameDefine.Version_Client. After a save, a status message shows for
 * about ten seconds.
 */
using UnityEngine;

namespace RennoTro
{
public class _GameSaveLoad_GUI : MonoBehaviour
{
	private Rect _rcSave;
    private Rect _rcSave2;
    private Rect _rcSaveMSG;
	private Rect _rcMessage;
	private Rect _rcTitle;

	public _GameBaseData AOSGameData = new _GameBaseData ();
	/// <summary>
	/// Both objects default to the same location and file name, so both buttons write one file
	/// unless changed in the inspector.
	/// </summary>
	public _GameBaseData iOSGameData = new _GameBaseData ();
	float showtime = 5;
	string showMsg = "Test"; 

	void Start ()
	{
		int poy = 50;
		_rcTitle = new Rect (10, poy, Screen.width - 20, 40);
		poy += 50;
		_rcSave = new Rect (10, poy, 100, 20);
        _rcSave2 = new Rect(160, poy, 100, 20);
        _rcSaveMSG = new Rect(10, poy + 20, Screen.width - 20, 40);
		poy += 50;
		_rcMessage = new Rect (10, poy, Screen.width - 20, 40);


		showtime = 10;
		showMsg = "Test OK";

		// Only the base version is set here; assetItem holds whatever the serialized fields
		// provide.
		AOSGameData.myData.intDBBaseVersion = GameDefine.Version_Client;
		iOSGameData.myData.intDBBaseVersion = GameDefine.Version_Client;
	}

	void OnGUI ()
	{


		if (GUI.Button (_rcSave, "AOS")) {
            AOSGameData.SaveData();
			showtime = 10;
			showMsg = "Save OK [" + AOSGameData._FileLocation + AOSGameData._FileName + "]";
		}
        if (GUI.Button(_rcSave2, "iOS"))
        {
            iOSGameData.SaveData();
            showtime = 10;
            showMsg = "Save OK [" + iOSGameData._FileLocation + iOSGameData._FileName + "]";
        }

		// OnGUI can run several times per frame, and each call subtracts deltaTime, so the label
		// may disappear sooner than its nominal time.
		if (showtime > 0) {
			if (showtime > Time.deltaTime) {
				showtime -= Time.deltaTime;
			} else {
				showtime = 0;
			}
			GUI.Label (_rcMessage, showMsg);
		}
	}
}
}
