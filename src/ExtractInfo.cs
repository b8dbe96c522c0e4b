/*
 * Row types for the extraction sheets; ListExtractNumber is filled by
 * ExtractTableMgr.SetInCludeData.
 */
using System.Collections.Generic;

public class ExtractInfo
{
    public int Id;
    public int SourceItemId;
    public int OutputItemId;
    public int Chance;

    public List<ExtractNumberInfo> ListExtractNumber;
}

public class ExtractNumberInfo
{
    public int ExtractId;
    public int Number;
    public int Chance;
}
