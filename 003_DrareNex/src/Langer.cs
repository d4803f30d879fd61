/*
 * Switches the WPF application's UI language by putting a XAML resource dictionary, chosen from a
 * language key, at index 0 of the application's merged dictionaries, and reads strings from the
 * application resources. ApplyLanguage needs Application.Current with at least one merged
 * dictionary already present, because it replaces index 0 rather than adding.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Resources;
 
namespace DrareNex
{
    public static class Langer
    {
        /// <summary>当前语言环境</summary>
        public static string  Language { get; private set; }
   
        /// <summary>
        /// 切换语言环境
        /// </summary>
        /// <param name="language">要切换语言环境的key值</param>
        public static void ApplyLanguage(string language)
        {
            // Stores the key as given, even when it is empty or later falls back to English.
            Language = language;
            //资源文件包含多种语言环境，
            //将要使用的语言环境资源放在MergedDictionaries属性集的第0位
            //清除之前的语言环境，添加新的语言环境到App的资源中
            Application.Current.Resources.MergedDictionaries[0] = GetDictionaryByKey(language);
        }
   
        /// <summary>
        /// 在当前语言环境中获取指定字符串。
        /// </summary>
        /// <param name="key">资源的key值</param>
        /// <returns></returns>
        public static string GetLan(string key)
        {
            // A missing key makes TryFindResource return null, and calling ToString on it then
            // throws.
            return Application.Current.TryFindResource(key).ToString();
        }

        private static ResourceDictionary GetDictionaryByKey(string lan)
        {
            // Only the chosen dictionary is loaded, so only the languages that can be chosen ship.
            Dictionary<LanguageType, Uri> dictList = new Dictionary<LanguageType, Uri>();

            // Every LanguageType value gets a URI: the two Chinese values map to hyphenated file
            // names, others use the enum name, e.g. en gives Resource/Language/en.xaml.
            foreach (LanguageType item in Enum.GetValues(typeof(LanguageType)))
            {
                switch (item)
                {
                    case LanguageType.zhCHS:
                        {
                            Uri res = new Uri(@"Resource/Language/zh-CHS.xaml", UriKind.RelativeOrAbsolute);
                            dictList.Add(item, res);
                            break;
                        }
                    case LanguageType.zhCHT:
                        {
                            Uri res = new Uri(@"Resource/Language/zh-CHT.xaml", UriKind.RelativeOrAbsolute);
                            dictList.Add(item, res);
                            break;
                        }
                    default:
                        {
                            Uri res = new Uri(@"Resource/Language/" + item.ToString() + @".xaml", UriKind.RelativeOrAbsolute);
                            dictList.Add(item, res);
                            break;
                        }
                }
            }

            // With no key, the parent of the current UI culture is used instead.
            if (string.IsNullOrEmpty(lan))
            {
                //e.g. en-US
                lan = System.Threading.Thread.CurrentThread.CurrentUICulture.Parent.Name;
            }

            if (lan == @"zh-CHS" || lan == @"zh-CN") { lan = LanguageType.zhCHS.ToString(); }
            if (lan == @"zh-CHT" || lan == @"zh-TW") { lan = LanguageType.zhCHT.ToString(); }

            LanguageType lanType;
            // Parsing ignores case, so "EN" matches en; any unparseable key falls back to en.
            if (!Enum.TryParse(lan, true, out lanType)) 
                lanType = LanguageType.en;

            // A numeric string such as "42" parses to an undefined value missing from the map and
            // also falls back to en.
            if (!dictList.ContainsKey(lanType))
                return new ResourceDictionary { Source = dictList[LanguageType.en] };

            return new ResourceDictionary { Source = dictList[lanType] };
        }
    }
}
