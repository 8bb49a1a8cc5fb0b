// Stand-in for the iCloud key-value plug-in: it keeps the values in memory; nothing leaves this machine.
using System.Collections.Generic;

public class iCloudManager
{
    public static readonly iCloudManager instance = new iCloudManager();
    readonly Dictionary<string, float> values = new Dictionary<string, float>();

    public void setFloat(string key, float value)
    {
        values[key] = value;
    }
}
