/*
 * Reads named settings from an XML file opened by the relative path Settings.settings, scanning it
 * anew on each property read with nothing cached. The string properties return an empty string for
 * a missing setting, while the number and flag properties pass the text to int.Parse or
 * bool.Parse, which throw FormatException on empty or malformed text.
 */
namespace PCSpeedUp.Properties {
    using System.Xml;
    
    
    internal sealed class Settings {
        /// <summary>
        /// Created with the class; Default always returns this one object.
        /// </summary>
        private static Settings defaultInstance = new Settings();
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        public string MainWebsiteURL
        {
            get
            {
                return this["MainWebsiteURL"];
            }
        }
        
        public int DefragAnalysisTimeout
        {
            get
            {
                return int.Parse(this["DefragAnalysisTimeout"]);
            }
        }

        public int DefragTimeout
        {
            get
            {
                return int.Parse(this["DefragTimeout"]);
            }
        }

        public string CampaignID
        {
            get
            {
                return this["CampaignID"];
            }
        }

        public bool AutomaticFirstScan
        {
            get
            {
                // bool.Parse accepts True or False in any letter case, so a missing setting throws
                // rather than reading as false.
                return bool.Parse(this["AutomaticFirstScan"]);
            }
        }

        public string ForceLanguage
        {
            get
            {
                return this["ForceLanguage"];
            }
        }

        /// <summary>
        /// Finds the first Setting element whose Name attribute exactly matches strKey, and returns
        /// the text of the first Value element before the next Setting, or an empty string when there
        /// is none. Element names are compared case-insensitively, attribute values case-sensitively.
        /// </summary>
        private string this[string strKey]
        {
            get
            {
                string strVal = string.Empty;

                using XmlReader xmlFile = XmlReader.Create("Settings.settings");
                // Moves to the root element; the following Read steps past it, so the root itself
                // is never tested as a Setting.
                xmlFile.MoveToContent();
                while (xmlFile.Read())
                {
                    if (xmlFile.NodeType == System.Xml.XmlNodeType.Element && xmlFile.Name.ToLower() == "setting")
                    {
                        if (xmlFile.HasAttributes)
                        {
                            strVal = xmlFile.GetAttribute("Name");
                            // Only the first Setting with this exact name is used, because every
                            // match returns; a later duplicate is never reached.
                            if (!string.IsNullOrEmpty(strVal) && strVal == strKey)
                            {
                                while (xmlFile.Read())
                                {
                                    if (xmlFile.NodeType == System.Xml.XmlNodeType.Element && xmlFile.Name.ToLower() == "value")
                                    {
                                        strVal = xmlFile.ReadElementContentAsString();
                                        return strVal;
                                    }
                                    else if (xmlFile.NodeType == System.Xml.XmlNodeType.Element && xmlFile.Name.ToLower() == "setting")
                                    {
                                        // A following Setting ends the search, so a Setting
                                        // without a Value of its own yields an empty string rather
                                        // than its neighbour's value.
                                        break;
                                    }
                                }
                                return string.Empty;
                            }
                        }
                    }
                }

                return string.Empty;                
            }
        }
    }
}
