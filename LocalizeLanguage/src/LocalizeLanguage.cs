using System;
using Microsoft.Win32;
using System.Threading;
using System.Globalization;
using System.Collections.Generic;

/// <summary>
/// C# code to provide methods to list and convert languages codes,
/// and to look up languages list and translation files.
/// </summary>
namespace LocalizeLanguage
{
    public static class LocalizeLanguage
    {
        // static data member - initialized here by default to null, supported due to static ctor
        static System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string> > m_dictionary;
        static string m_currentIetfLanguageTag;

        /// <summary>
        /// static constructor - that calls InitializeDictionary() to
        /// pre-populate classes first and only time, dictionary or string-translation table 
        /// used to display localized strings. It is the general rule to perform as little work
        /// as possible in constructors.
        /// </summary>
        static LocalizeLanguage()
        {
            // The tag is fixed once here, before the table loads, and does not follow later
            // changes to the thread's UI culture. Calls without an explicit language always use
            // it.
            m_currentIetfLanguageTag = DetermineInitialCultureIetf();
            // The return value is ignored. A resource that fails part way leaves only the rows
            // read before the failure, and lookups for missing rows just return the tag.
            InitializeDictionary();
        }

        // public getters to expose internal variables as required
        public static string CurrentIetfLangTag { get { return m_currentIetfLanguageTag; } }

        ///<summary>
        /// determine initial culture (as depicted in CultureInfo.CurrentUICulture)
        /// and return it as an IETF language tag.
        ///</summary>
        private static string DetermineInitialCultureIetf()
        {
            // Equals compares culture names, so only a UI culture of exactly en-US sends the
            // choice to the machine locale. For example, en-GB is taken as chosen by the user and
            // kept.
            CultureInfo enUsCultureInfo = new CultureInfo("en-US");
            String cultureString = "en-US";
            // If the UI culture is the default (i.e. en-US), we will set the culture to the operating system locale

            if (Thread.CurrentThread.CurrentUICulture.Equals(enUsCultureInfo))
            {
                // Get the OS locale 
                String osLocale = GetSystemLocaleRegCultureCode();

                // Convert OS Locale to Culture Name
                cultureString = ConvRegCultureCode(osLocale);
            }
            else
            {
                // Culture names come back like "fr-FR" and usually pass through
                // ConvIetfLanguageTag unchanged.
                cultureString = Thread.CurrentThread.CurrentUICulture.Name;
                // Convert to IetfLanguageTag
                cultureString = ConvIetfLanguageTag(cultureString);
            }

            return cultureString;
        }

        /// <summary>
        /// Internal API for converting culture.Name to IetftLanguageTag
        /// </summary>
        private static string ConvIetfLanguageTag(String ietfTagIn)
        {
            String ietfTagOut = ietfTagIn;
            // Only these three names are rewritten so that they match the language keys in the
            // table. Every other name is returned as given, even if the table has no column for
            // it.
            switch (ietfTagIn)
            {
                case "ar-SA"://LANG_ARABIC
                    // CultureInfo changed from ar-SA to ar-JO, since .NET 4.0
                    ietfTagOut = "ar-JO";
                    break;
                case "zh-HK":// LANG_CHINESE
                    ietfTagOut = "zh-TW";
                    break;
                case "nb-NO": // LANG_NORWEGIAN
                    ietfTagOut = "no-NO";
                    break;
            }
            return ietfTagOut;
        }

        /// <summary>
        /// Internal API for converting regCode (from HKLM) to IETF Language Tag
        /// </summary>
        private static string ConvRegCultureCode(String regCode)
        {
            // This assignment never survives, because the default case replaces every unlisted
            // code with en-US. The result is therefore always one of the tags below.
            String ietfTagOut = regCode;

            // enUS falls into default case
            switch (regCode)
            {
                // Both Arabic registry codes, 00002c01 and 00000401, give ar-JO. This matches the
                // ar-SA to ar-JO rewrite in ConvIetfLanguageTag, so one table column serves both
                // sources.
                case LanguageDefines.ar_JO: // LCID-DEC=11265
                    // .NET version 4.0 changed from  ar-SA to ar-JO
                    // Need to return ar-JO
                    ietfTagOut = "ar-JO";
                    break;
                case LanguageDefines.ar_SA:
                    ietfTagOut = "ar-JO";
                    break;
                case LanguageDefines.cs_CZ:
                    ietfTagOut = "cs-CZ";
                    break;
                case LanguageDefines.da_DK:
                    ietfTagOut = "da-DK";
                    break;
                case LanguageDefines.de_DE:
                    ietfTagOut = "de-DE";
                    break;
                case LanguageDefines.el_GR:
                    ietfTagOut = "el-GR";
                    break;
                case LanguageDefines.en_GB:
                    ietfTagOut = "en-GB";
                    break;
                case LanguageDefines.en_IE:
                    ietfTagOut = "en-IE";
                    break;
                case LanguageDefines.en_US:
                    ietfTagOut = "en-US";
                    break;
                case LanguageDefines.es_ES:
                    ietfTagOut = "es-ES";
                    break;
                case LanguageDefines.es_MX:
                    ietfTagOut = "es-MX";
                    break;
                case LanguageDefines.fi_FI:
                    ietfTagOut = "fi-FI";
                    break;
                case LanguageDefines.fr_FR:
                    ietfTagOut = "fr-FR";
                    break;
                case LanguageDefines.he_IL:
                    ietfTagOut = "he-IL";
                    break;
                case LanguageDefines.hu_HU:
                    ietfTagOut = "hu-HU";
                    break;
                case LanguageDefines.it_IT:
                    ietfTagOut = "it-IT";
                    break;
                case LanguageDefines.ja_JP:
                    ietfTagOut = "ja-JP";
                    break;
                case LanguageDefines.ko_KR:
                    ietfTagOut = "ko-KR";
                    break;
                case LanguageDefines.lt_LT:
                    ietfTagOut = "lt-LT";
                    break;
                case LanguageDefines.nl_NL:
                    ietfTagOut = "nl-NL";
                    break;
                // Both Norwegian codes give no-NO, and both Chinese Traditional codes give zh-TW.
                // The table therefore needs only one column for each.
                case LanguageDefines.nb_NO:
                    ietfTagOut = "no-NO";
                    break;
                case LanguageDefines.no_NO:
                    ietfTagOut = "no-NO";
                    break;
                case LanguageDefines.pl_PL:
                    ietfTagOut = "pl-PL";
                    break;
                case LanguageDefines.pt_BR:
                    ietfTagOut = "pt-BR";
                    break;
                case LanguageDefines.pt_PT:
                    ietfTagOut = "pt-PT";
                    break;
                case LanguageDefines.ru_RU:
                    ietfTagOut = "ru-RU";
                    break;
                case LanguageDefines.sk_SK:
                    ietfTagOut = "sk-SK";
                    break;
                case LanguageDefines.sl_SI:
                    ietfTagOut = "sl-SI";
                    break;
                case LanguageDefines.sv_SE:
                    ietfTagOut = "sv-SE";
                    break;
                case LanguageDefines.th_TH:
                    ietfTagOut = "th-TH";
                    break;
                case LanguageDefines.tr_TR:
                    ietfTagOut = "tr-TR";
                    break;
                case LanguageDefines.zh_CN:
                    ietfTagOut = "zh-CN";
                    break;
                case LanguageDefines.zh_TW:
                    ietfTagOut = "zh-TW";
                    break;
                case LanguageDefines.zh_HK:
                    ietfTagOut = "zh-TW";
                    break;
                // Codes are compared as exact lowercase eight digit strings. "00000C0A" would miss
                // the es-ES case and fall through to en-US.
                default:
                    ietfTagOut = "en-US";
                    break;
            }
            return ietfTagOut;
        }

        /// <summary>
        /// OS Regional Code
        /// </summary>
        public static string GetSystemLocaleRegCultureCode()
        {
            // HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Nls
            RegistryKey softwareKey = Registry.LocalMachine;
            // Reads the default value of HKLM\SYSTEM\CurrentControlSet\Control\Nls\Locale. The
            // result is a hex locale string such as "00000409", which ConvRegCultureCode expects.
            RegistryKey setupKey = softwareKey.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Nls\Locale");

            // pull down the default value of the key
            Object localValue = setupKey.GetValue("");

            // downcast and assign
            string sysLocaleRegValue = Convert.ToString(localValue);

            // close
            setupKey.Close();
            // Closing the predefined LocalMachine root is harmless, because each call to
            // Registry.LocalMachine gives a usable handle.
            softwareKey.Close();

            return sysLocaleRegValue;
        }

        /// <summary>
        /// Get OS Language Tag - using IETF language tag
        /// this code replaces GetSystemLocale
        /// </summary>
        public static string GetSystemLocaleIetfLanguageCode()
        {
            String sysLocaleRegValue = GetSystemLocaleRegCultureCode();
                    
            // convert to language culture format
            return ConvRegCultureCode(sysLocaleRegValue);
        }

        /// <summary>
        /// Get the Language dictionary and populate the global dictionary object
        /// which maps language item tag to dictionary of different languages.
        /// The language dictionaries have the languages as a string key.
        /// </summary>
        private static bool InitializeDictionary()
        {
            // True means every row was added. False means a row had a null or duplicate tag, or
            // the read stopped on an exception.
            bool allRowsAdded = true;
            String strKey;

            System.Reflection.Assembly assem = System.Reflection.Assembly.GetExecutingAssembly();
            // The resource name is the default namespace plus the file name. Renaming either one
            // makes GetManifestResourceStream return null, and the table is then never filled.
            System.IO.StreamReader langStreamReader = new System.IO.StreamReader(assem.GetManifestResourceStream("LocalizeLanguage.All_Languages.xml"));
            System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(langStreamReader);
            // With no resolver, DTDs and external entities in the resource are not fetched.
            reader.XmlResolver = null;
            
            // The table is created before the read, so m_dictionary is never null after the static
            // constructor, even when parsing fails.
            m_dictionary = new System.Collections.Generic.Dictionary< string,
                                                      System.Collections.Generic.Dictionary<string,string> >();

            try
            {
                // read file and deserialize to language data structure,
                // you have to move it to content, otherwise it reads the "volatile node" as a ns=""
                reader.MoveToContent();

                while (reader.Read())
                {

                    string xmlStringContent;
                    System.Xml.XmlNodeType nType = reader.NodeType;

                    if (nType == System.Xml.XmlNodeType.Element)
                    {
                        if (reader.Name == "LanguageItemRow")
                        {
                            // ReadInnerXml returns the raw markup of the row's children, with
                            // entities still escaped, and moves the reader past the row. The row
                            // is parsed as text below, not as nodes.
                            xmlStringContent = reader.ReadInnerXml();
                                    
                            //GetLanguageItemRowKeys (messageKey and allCulturesKey) 
                            //from xml string
                            strKey = GetLanguageItemRowKey(xmlStringContent);

                            //Create dictionary with all languages in it
                            System.Collections.Generic.Dictionary<string, string>
                                LanguageItemRowDictionary = CreateLanguageItemRowDictionary(xmlStringContent);

                            // Add LanguageItemRow dictionary to dictionary with the LanguageItemRow key as a key
                            try
                            {
                                // A row without a Tag element gives a null key and lands in the
                                // ArgumentNullException handler. A repeated tag keeps the first
                                // row and logs the later one.
                                m_dictionary.Add(strKey, LanguageItemRowDictionary);
                            }
                            catch (ArgumentNullException e)
                            {
                                Console.WriteLine("key null or empty? key = {0}", strKey);
                                Console.WriteLine(e);
                                allRowsAdded = false;
                            }
                            catch (ArgumentException e)
                            {
                                Console.WriteLine( "An element with the same key ({0}) "
                                        + "may already exist in dictionary", strKey);
                                Console.WriteLine(e);
                                allRowsAdded = false;
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Console.WriteLine("InitializeDictionary() - Exception caught: " + exp);
                allRowsAdded = false;
            }
            finally
            {
                // The finally block runs even after an exception, so the resource stream is
                // released on every path.
                if (langStreamReader != null)
                {
                    langStreamReader.Dispose();
                }
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return allRowsAdded;
        }

        /// <summary>
        /// Gets the LanguageItemRow key from the LanguageItemRow xml string
        /// </summary>
        private static string GetLanguageItemRowKey(string sLanguageItemRow)
        {
            string sLanguageItemRowKey = null;
            // handle strings with newline and tabs and spaces characters
            string[] elements = sLanguageItemRow.Split("\r\n\t\t".ToCharArray(),
                                                StringSplitOptions.RemoveEmptyEntries);
            foreach(string e in elements)
            {
                // Splitting on '<' and '>' turns "<Tag>IDS_OK</Tag>" into { "Tag", "IDS_OK",
                // "/Tag" }, so value[0] is the element name and value[1] is its text.
                string[] value = e.Split("><".ToCharArray(),
                                         StringSplitOptions.RemoveEmptyEntries);
                // The first Tag element wins, and later ones are ignored. If there is none, the
                // method returns null.
                if (value[0] == "Tag")
                {
                    sLanguageItemRowKey = value[1];
                    break;
                }
            }
            return sLanguageItemRowKey;
        }

        /// <summary>
        /// Creates the LanguageItemRow dictionary from the LanguageItemRow xml string.
        /// The dictionary will contain pairs of language key and text
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, string>
            CreateLanguageItemRowDictionary(string sLanguageItemRow)
        {
            // handle strings with newline and tabs and spaces characters
            string[] elements = sLanguageItemRow.Split("\r\n\t\t".ToCharArray(),
                                        StringSplitOptions.RemoveEmptyEntries);

            // The capacity allows for one entry per line, less the Tag line.
            System.Collections.Generic.Dictionary<string,string> LanguageItemRowDictionary
                                = new System.Collections.Generic.Dictionary<string,string>(elements.Length - 1);

            // This value is used as text for empty language elements that appear before the Tag
            // element.
            string sLanguageItemRowMessageKey = "IDS_UNLOCALIZED";

            foreach (string e in elements)
            {
                string[] value = e.Split("><".ToCharArray(),
                                          StringSplitOptions.RemoveEmptyEntries);

                if (value[0] == "Tag")
                {
                    // Tag must come before the other elements. Empty language elements that follow
                    // it take the tag itself as their text.
                    sLanguageItemRowMessageKey = value[1];
                }
                else
                {
                    string sKey = "";
                    string sMessage = "";
                    // Default value have no <>, and needs to be treated separately
                    if (value.Length == 1)
                    {
                        // A self-closing element such as "<de-DE />" splits to the single string
                        // "de-DE /". Cutting at the first space gives the language key "de-DE",
                        // and the text falls back to the row's tag.
                        sKey = value[0];
                        sKey = sKey.Substring(0, sKey.IndexOf(' '));
                        sMessage = sLanguageItemRowMessageKey;
                    }
                    else
                    {
                        sKey = value[0];
                        sMessage = value[1];                        
                    }

                    // Make sure no empty keys are added
                    if (sKey != "")
                    {
                        // Add language and localized string (sMessage) to dictionary 
                        try
                        {
                            // When a language repeats, the first text is kept, and the duplicate
                            // is logged and skipped.
                            LanguageItemRowDictionary.Add(sKey, sMessage);
                        }
                        catch (ArgumentNullException exp)
                        {
                            Console.WriteLine("key null or empty? key = {0}", sKey);
                            Console.WriteLine(exp);
                        }
                        catch (ArgumentException exp)
                        {
                            Console.WriteLine("An element with the same key ({0}) "
                                + "may already exist in dictionary", sKey);
                            Console.WriteLine(exp);
                        }
                    }
                }
            }
            return LanguageItemRowDictionary;
        }


        /// <summary>
        /// Method returns the localized String based on the id, and the current Locale
        /// </summary>
        // input either a cultureInfo, or fallback to m_currentIetfLanguageTag.
        public static string LocalizeString(string idTag, CultureInfo culture)
        {
            // The culture's IetfLanguageTag is passed through ConvIetfLanguageTag, so zh-HK, for
            // example, finds the zh-TW column.
            return LocalizeString(idTag, ConvIetfLanguageTag(culture.IetfLanguageTag));
        }        
        public static string LocalizeString(string idTag)
        {
            // Uses the tag fixed in the static constructor. That tag has already been mapped onto
            // the table's column names.
            return LocalizeString(idTag, m_currentIetfLanguageTag);
        }

        // core code to do actual work
        public static string LocalizeString(string idTag, string inetLanguageTag)
        {
            // return idTag, if no translation found
            string localizedString = idTag;

            // Added check for null args and tracking uncaught locales
            // moved the one catch check here for null args to the top always
            if (idTag == "")
            {
                Console.Out.WriteLine("LocalizeString(string, string): Error - tag should not be empty string!");
                return "** LocalizeError (empty tag)! **";
            }
            if (idTag == null)
            {
                Console.Out.WriteLine("LocalizeString(string, string): Error - tag should not be null!");
                // Alternate return message when Passing NULL
                return "** LocalizeError (null tag)! **";

            }

            // User dictionary even if as it is an little used easy to maintain interface
            try 
            {
                // There is no fallback language. An unknown tag, or a row lacking this language,
                // returns idTag unchanged.
                if (m_dictionary.ContainsKey(idTag))
                {
                    System.Collections.Generic.Dictionary<string, string> messageDictionary = m_dictionary[idTag];

                    // Search the message dictionary for specific language
                    if (messageDictionary.ContainsKey(inetLanguageTag))
                    {
                        localizedString = messageDictionary[inetLanguageTag];

                        // ReadInnerXml keeps "&lt;", "&gt;" and "&amp;" in the stored text, so they
                        // are turned back into "<", ">" and "&" here. "&amp;" goes last, so an
                        // escaped "&lt;" in a translation stays "&lt;".
                        localizedString = localizedString.Replace("&lt;", "<").Replace("&gt;", ">");
                        if (localizedString.Contains("&amp;"))
                        {
                            localizedString = localizedString.Replace("&amp;", "&");
                        }
                    }
                }
            }
            // Should not get into this unless there is a null
            catch (ArgumentNullException e)
            {
                Console.Out.WriteLine("LocalizeString(string, string): Exception {0} caught!", e);
                // Alternate return message when Passing NULL
                localizedString = "** LocalizeError! **";
                return localizedString;
            }

            return localizedString;
        }
    }
    // end class

    /// <summary>
    /// Registry locale codes of the supported languages
    /// </summary>
    public static class LanguageDefines
    {
        /// <summary>
        /// The name ar_JO holds the code 00002c01, and ar_SA holds 00000401. ConvRegCultureCode
        /// maps both of them to ar-JO.
        /// </summary>
        public const string ar_JO = "00002c01";
        public const string ar_SA = "00000401";
        public const string cs_CZ = "00000405";
        public const string da_DK = "00000406";
        public const string de_DE = "00000407";
        public const string el_GR = "00000408";
        public const string en_GB = "00000809";
        public const string en_US = "00000409";
        public const string en_IE = "00001809";
        public const string es_ES = "00000c0a";
        public const string es_MX = "0000080a";
        public const string fi_FI = "0000040b";
        public const string fr_FR = "0000040c";
        public const string he_IL = "0000040d";
        public const string hu_HU = "0000040e";
        public const string it_IT = "00000410";
        public const string ja_JP = "00000411";
        public const string ko_KR = "00000412";
        public const string lt_LT = "00000427";
        public const string nl_NL = "00000413";
        public const string nb_NO = "00000414";
        public const string no_NO = "00000814";
        public const string pl_PL = "00000415";
        public const string pt_BR = "00000416";
        public const string pt_PT = "00000816";
        public const string ru_RU = "00000419";
        public const string sk_SK = "0000041b";
        public const string sl_SI = "00000424";
        public const string sv_SE = "0000041d";
        public const string th_TH = "0000041e";
        public const string tr_TR = "0000041f";
        public const string zh_CN = "00000804"; // zh_Hans --> zh-CN
        public const string zh_TW = "00000404"; // zh_Hant --> zh-TW
        public const string zh_HK = "00000c04"; // zh_HK --> zh-TW
    }
} // close namespace
