/*
 * At start, reads a Google Drive sheet, parses it into records with a name and cuteness, and logs
 * the first record's name.
 */
using UnityEngine;

public class Loader : MonoBehaviour
{
    public string driveKey;
    public int sheetId;

    #region Member Classes
    public class SampleData
    {
        public string name;
        public float cuteness;
    }
    #endregion
    SampleData[] samples;

    void Start()
    {
        WWWData.RequestReadFromGoogleDrive(driveKey, sheetId, data =>
        {
            samples = data.GetInstance<SampleData[]>();
            // Nothing is logged when parsing gives null or no rows.
            if (samples != null && samples.Length > 0)
                CLog.Log(samples[0].name);
        });
    }
}
