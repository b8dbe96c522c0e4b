// Names of Config table keys read through ConfigTableMgr.GetConfigData(type.ToString()).
public class ConfigData
{
    public enum Type
    {
        MaxNickNameLength,
    }
}
