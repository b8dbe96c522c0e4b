/// <summary>
/// A named platform pattern holds rows, each a line number with three path strings.
/// </summary>
public class PatternRowInfo
{
    public int lineNo;
    public string path0;
    public string path1;
    public string path2;
}

public class PlatformPatternInfo
{
    public string name;
    public PatternRowInfo[] rows;
}
