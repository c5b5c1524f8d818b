using System.Collections.Generic;
using LansaNo.Utility;

namespace LansaNo.App.Master
{
    /// <summary>
    /// 景品の説明. Read from Resources/PresentDescription ("code&lt;TAB&gt;text" lines).
    /// </summary>
    public static class PresentAssetsUtil
    {
        private static Dictionary<string, string> _Descriptions;

        /// <summary>
        /// The description of the present code, empty when none is listed.
        /// </summary>
        public static string GetDescription(string code)
        {
            _Descriptions = _Descriptions ?? TextData.Load("PresentDescription");
            return _Descriptions.TryGetValue(code, out var text) ? text : string.Empty;
        }
    }
}
