/*
 * Reports Japanese as the app language in every case, whatever the device is set to.
 */
using UnityEngine;

namespace LansaNo.App
{
    public static class AppLanguage
    {
        public static SystemLanguage Language
        {
            get
            {
                return SystemLanguage.Japanese;
            }
        }
    }
}
