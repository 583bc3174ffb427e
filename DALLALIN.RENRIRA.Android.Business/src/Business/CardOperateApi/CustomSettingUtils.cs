/*
 * Reads custom.ini from the application base directory into a section, key and value map, once, on
 * first access to the shared instance; GetValue then answers from that map. Edits to the file
 * after that first access are not seen. A missing file leaves the map empty, so every lookup
 * returns its default.
 */
using IniParser;

namespace DALLALIN.RENRIRA.Android.Business.CardOperateApi
{
    public class CustomSettingUtils
    {

        /// <summary>
        /// Resolved against the application base directory, not the current working directory.
        /// </summary>
        private const string CUSTOMFILENAME = "custom.ini";
        public const string SEC_M1CARD = "m1card";
        public const string M1CARD_ENABLE = "enable";//绿飞卡key区设置 0否1是
        public const string M1CARD_MODE = "mode";//0扇1块

        /// <summary>
        /// Guards the first creation of the shared instance.
        /// </summary>
        static object _lock = new object();
        private static CustomSettingUtils _instance = null;
        private Dictionary<string, Dictionary<string, string>> _iniData = new Dictionary<string, Dictionary<string, string>>();
        public static CustomSettingUtils Instance
        {
            get
            {
                if (_instance is null)
                {
                    lock (_lock)
                    {
                        // Checked again inside the lock so two threads racing past the outer check
                        // create only one instance.
                        if (_instance is null)
                        {
                            _instance = new CustomSettingUtils();
                            _instance.LoadCustomSetting();
                        }
                    }
                }
                return _instance;
            }
        }
        private void LoadCustomSetting()
        {
            _iniData = new Dictionary<string, Dictionary<string, string>>();
            var customFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CUSTOMFILENAME);
            if (File.Exists(customFile))
            {
                var fileParser = new FileIniDataParser();
                // Lines starting with # are treated as comments.
                fileParser.Parser.Configuration.CommentString = "#";
                // Repeated keys are accepted instead of failing the parse.
                fileParser.Parser.Configuration.AllowDuplicateKeys = true;
                var data = fileParser.ReadFile(customFile);
                if (data != null)
                {
                    foreach (var item in data.Sections)
                    {
                        Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
                        foreach (var k in item.Keys)
                        {
                            // Names are copied into plain dictionaries, so section and key lookups
                            // are case sensitive.
                            keyValuePairs[k.KeyName] = k.Value;
                        }
                        _iniData[item.SectionName] = keyValuePairs;
                    }

                }
            }
        }
        public string GetValue(string section, string keyName)
        {
            return GetValue(section, keyName, string.Empty);
        }
        /// <summary>
        /// Returns defaultValue when either the section or the key is absent; a key that is present
        /// with an empty value returns that empty string. For example, GetValue("m1card", "mode",
        /// "0") with no m1card section gives "0".
        /// </summary>
        public string GetValue(string section, string keyName, string defaultValue)
        {
            if (_iniData.ContainsKey(section))
            {
                if (_iniData[section].ContainsKey(keyName))
                {
                    return _iniData[section][keyName];
                }
                else
                {
                    return defaultValue;
                }

            }
            else
            {
                return defaultValue;
            }
        }
    }
}
