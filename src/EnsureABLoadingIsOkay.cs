/*
 * Integration test, run within a 60-second timeout, that checks the UI, Sprite and Object patch
 * files load as built-in files. When PlacePatchFileOnSAForOfflineMode is off it passes at once.
 * Otherwise it registers the three files in DataMgr's built-in list, sets all three LoadDataMgr
 * states to start, and passes only when notifyLoaded fires.
 */
using System;
using RennoTro;
using UnityEngine;


[IntegrationTest.TimeoutAttribute(60)]
[IntegrationTest.SucceedWithAssertions]
[IntegrationTest.DynamicTestAttribute("MakePatchIntegrationTestingScene")]
public class EnsureABLoadingIsOkay : MonoBehaviour
{
    private void Start()
    {            
        if (GameDefine.PlacePatchFileOnSAForOfflineMode == false)
        {
            Debug.Log("GameDefine.PlacePatchFileOnSAForOfflineMode is false");
            IntegrationTest.Pass(gameObject);
            return;
        }
        
        // The files are listed before the load states are set, so the loader already knows them as
        // built-in when loading starts.
        MonoSingleton<DataMgr>.instance.ListPatchFileThatIsInSA_BecauseItIsBuiltInFile.Add(GameDefine.EnumPatchFile.Object);            
        MonoSingleton<DataMgr>.instance.ListPatchFileThatIsInSA_BecauseItIsBuiltInFile.Add(GameDefine.EnumPatchFile.Sprite);
        MonoSingleton<DataMgr>.instance.ListPatchFileThatIsInSA_BecauseItIsBuiltInFile.Add(GameDefine.EnumPatchFile.UI);
        
        UTIL.downloadGoogleDocsDirectly = 0;
                                
        MonoSingleton<LoadDataMgr>.instance.Load_UI = LoadDataMgr.enumLoadData.LoadData_Start;
        MonoSingleton<LoadDataMgr>.instance.Load_Sprite = LoadDataMgr.enumLoadData.LoadData_Start;
        MonoSingleton<LoadDataMgr>.instance.Load_Object = LoadDataMgr.enumLoadData.LoadData_Start;
                    
        MonoSingleton<LoadDataMgr>.instance.notifyLoaded += () =>
        {
            // If notifyLoaded never fires, the test fails at its 60-second timeout.
            IntegrationTest.Pass(gameObject);
        };
    }
}
