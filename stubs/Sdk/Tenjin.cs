// Stand-in for the Tenjin attribution SDK: one instance per api key; records each call in
// Tenjin.Calls, e.g. "getInstance KEY", "Connect KEY".
using System.Collections.Generic;

public class Tenjin
{
    public static readonly List<string> Calls = new List<string>();

    static readonly Dictionary<string, Tenjin> _Instances = new Dictionary<string, Tenjin>();

    readonly string _ApiKey;

    private Tenjin(string apiKey) => _ApiKey = apiKey;

    public static Tenjin getInstance(string apiKey)
    {
        Calls.Add("getInstance " + apiKey);
        if (!_Instances.TryGetValue(apiKey, out var tenjin)) _Instances[apiKey] = tenjin = new Tenjin(apiKey);
        return tenjin;
    }

    public void Connect() => Calls.Add("Connect " + _ApiKey);
}
