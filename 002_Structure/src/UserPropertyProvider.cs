using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dial.Dialux.UldExtensions.DataTypes;
using Structure.LumSearchDataAccess.DataStructure;
#if DXB
using Debug = Structure.Debug;
#elif ULD
using Debug = Structure.Debug;
#endif


namespace Structure
{
    public class UserPropertyProvider
    {
        private readonly DBA _dba;

        /// <summary>
        /// Only DBA should create a UserPropertyProvider
        /// </summary>
        /// <param name="dba"></param>
        internal UserPropertyProvider(DBA dba)
        {
            _dba = dba;
        }

        /// <summary>
        /// Method retrieves a list of UserProperty objects for an article
        /// </summary>
        /// <param name="article"></param>
        /// <param name="writeAccessoryInfoToUserProperties"></param>
        /// <returns></returns>
        public List<UserProperty> GetUserProperties(Article article, bool writeAccessoryInfoToUserProperties)
        {
            var lsAttributes = LoadLumSearchAttributesForArticle(article.ID);

            var userProperties = new List<UserProperty>();

            AddNumericLumSearchAttributes(userProperties, lsAttributes);
            AddTaggedLumSearchAttributes(userProperties, lsAttributes);
            AddDxbManufacturerNameUserProperty(userProperties);

            AddAdditionalTexts(userProperties, article);
            if (writeAccessoryInfoToUserProperties)
            {
                AddAccessoryAttributes(userProperties, article);
            }

            return userProperties;
        }

        public void SetUserProperties(Article article, bool writeAccessoryInfoToUserProperties)
        {
            article.UserProperties = GetUserProperties(article, writeAccessoryInfoToUserProperties);
        }

        private ConcurrentDictionary<string, ArticleAttribute> LoadLumSearchAttributesForArticle(int articleId)
        {
            var lsAttributesPerArticle = new ConcurrentDictionary<string, ArticleAttribute>();

            var lsAttributes = _dba.LumsearchDataAccess.GetAttributesByArticleId(articleId);

            foreach (var att in lsAttributes)
            {
                if (!lsAttributesPerArticle.ContainsKey(att.ReplicationId))
                {
                    if (att.DataState != DataState.Unchanged)
                    {
                        att.DataState = DataState.Unchanged;
                    }

                    lsAttributesPerArticle.TryAdd(att.ReplicationId, att);
                }
                else if (!Equals(lsAttributesPerArticle[att.ReplicationId].Data, att.Data))
                {
                    lsAttributesPerArticle[att.ReplicationId].DataState = DataState.MultipleValues;
                }
            }

            return lsAttributesPerArticle;
        }

        private void AddNumericLumSearchAttributes(List<UserProperty> userProperties,
            ConcurrentDictionary<string, ArticleAttribute> lsAttributes)
        {
            AddNumericLumSearchAttribute(userProperties, "4ff360bf30b2442ea7046b50ac672eb3", "Length", lsAttributes);
            AddNumericLumSearchAttribute(userProperties, "f541a542d25944b695e494d970e1c7d9", "Width", lsAttributes);
            AddNumericLumSearchAttribute(userProperties, "3e76e2c678d54090ad506d147a37df5e", "Height", lsAttributes);
            AddNumericLumSearchAttribute(userProperties, "9e40b171b6f840afa4bb35c3de401aa3", "Diameter", lsAttributes);
            AddNumericLumSearchAttribute(userProperties, "9225018f1d1c4fe5a352ab044ac238b4", "InstallationLength",
                lsAttributes);
            AddNumericLumSearchAttribute(userProperties, "dd7908ca5f714df3b04c6162d0763493", "InstallationWidth",
                lsAttributes);
            AddNumericLumSearchAttribute(userProperties, "bfcd2378611740b2a7de12a959a7ca12", "InstallationDepth",
                lsAttributes);
            AddNumericLumSearchAttribute(userProperties, "be09dd5320f844dfb5101c5bf80cba43", "InstallationDiameter",
                lsAttributes);
            AddNumericLumSearchAttribute(userProperties, "76bca149646049c7915e700e4ac843d6", "Weight", lsAttributes);
        }

        private void AddTaggedLumSearchAttributes(List<UserProperty> userProperties,
            ConcurrentDictionary<string, ArticleAttribute> lsAttributes)
        {
            AddTaggedLumSearchAttribute(userProperties, "3f40cfa7af9f4936b27a40564274b147", "CCG", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "5bf21f198ec345fca1f33d50aa4ca686", "ECG", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "638db54ceca649a3b2b1f8b718dd7c65", "DALI", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "19202595203c43bc96296475ef67d549", "DMX", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "2b255f0f62f04fb195db104e98c420e5", "0..10V", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "4cfebe98025c4103b8aab98f827c6cf6", "1..10V", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "7be655be1987461d8b3f5489c1dc083a", "White", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "453205218e9e470186fc0a48db280635", "Black", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "f47a6091b9194be9ba88b264eea2a185", "Silver", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "de397c405274483c90b9e1a700c7d523", "Gold", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "896b188f719349fca14db46cc6e401ec", "Graphite", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "e73cc7cfc23f4a4d9453eb7d083f12dd", "Blue", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "bdc31198d0794102b86fe24a7977f8ed", "Green", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "d2540fe953204327a4c3e156d3e0e2fb", "Yellow", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "7a648c0ddea54fe69382c228b56af36a", "Orange", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "5117ac9506564f4ab9b3414c81a46731", "Red", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "fb195b5013914073ad77cf030b963b79", "All housing colours",
                lsAttributes);
        }

        private void AddDxbManufacturerNameUserProperty(List<UserProperty> userProperties)
        {
            List<LanguageDependentInformation> ldis =
                _dba.GetManufacturerInfoList(false)
                    .FirstOrDefault()?.LangDepInfos.Where(
                        i => i.InformationTypeID == BasicObject.NameInfoType).ToList();
            if (ldis == null || !ldis.Any())
                return;

            foreach (LanguageDependentInformation ldi in ldis)
            {
                userProperties.Add(new UserProperty("DxbManufacturerName", 0, "DxbManufacturerName", ldi.Content));
                if (ldi.Translations == null) continue;
                if (!ldi.Translations.Any()) continue;
                foreach (KeyValuePair<int, string> translation in ldi.Translations)
                {
                    userProperties.Add(new UserProperty("DxbManufacturerName", Convert.ToInt16(translation.Key),
                        "DxbManufacturerName", translation.Value));
                }
            }
        }

        private void AddNumericLumSearchAttribute(List<UserProperty> userProperties, string key, string displayName,
            ConcurrentDictionary<string, ArticleAttribute> lsAttributes)
        {
            if (!lsAttributes.ContainsKey(key))
            {
                return;
            }

            string value = GetNumericAttributeData(key, lsAttributes).ToString(CultureInfo.InvariantCulture);

            userProperties.Add(new UserProperty(key, 0, displayName, value));
        }

        private void AddTaggedLumSearchAttribute(List<UserProperty> userProperties, string key, string displayName,
            ConcurrentDictionary<string, ArticleAttribute> lsAttributes)
        {
            if (!lsAttributes.ContainsKey(key))
            {
                return;
            }

            string value = GetTaggedAttributeData(key, lsAttributes).ToString();

            userProperties.Add(new UserProperty(key, 0, displayName, value));
        }

        private void AddAdditionalTexts(List<UserProperty> userProperties, Article article)
        {
            var additionalInfoTypeIds = new List<int>
            {
                12,
                13,
                14,
                15,
                16,
                17,
                18,
                19,
                20,
                21,
                26,
                27,
                28,
                29,
                30,
                31,
                32,
                33,
                34,
                35,
            };

            var ldis = article.LangDepInfos.Where(l => additionalInfoTypeIds.Contains(l.InformationTypeID));

            foreach (LanguageDependentInformation ldi in ldis)
            {
                string displayName = GetAdditionalTextName(ldi.InformationTypeID);
                userProperties.Add(new UserProperty(displayName, 0, displayName, ldi.Content));
                foreach (var translation in ldi.Translations)
                {
                    userProperties.Add(new UserProperty(displayName, Convert.ToInt16(translation.Key), displayName,
                        translation.Value));
                }
            }
        }

        private void AddAccessoryAttributes(List<UserProperty> userProperties, Article article)
        {
            List<int> acCombIds = _dba.GetAccessoryCombinationsFromSelectedLuminaire(article.ID, false);

            var accessoryCombinations = new List<AccessoryCombination>();

            foreach (int acCombId in acCombIds)
            {
                var accessoryCombination = new AccessoryCombination();

                List<int> acIds = _dba.GetAccessoriesFromCombination(acCombId, false);

                if (!acIds.Any())
                    continue;

                var accNames = new List<string>();
                var accPartNumbers = new List<string>();
                foreach (int acId in acIds)
                {
                    Accessory acc = _dba.GetAccessory(acId, false);

                    accNames.Add(acc.GetName(0));
                    accPartNumbers.Add(acc.GetNumber(0));
                }
                accessoryCombination.Name = accNames.Aggregate((a, b) => a + " + " + b);
                accessoryCombination.Number = accPartNumbers.Aggregate((a, b) => a + " + " + b);
                accessoryCombination.CombinationId = acCombId;

                int modificationNodeId = _dba.GetModificationNodeId(article.ID, acCombId, false);

                var modifications = new List<Modification>
                {
                    _dba.GetModification(modificationNodeId, false)
                };
                ModificationCombi modificationCombi = _dba.GetModificationCombi(modificationNodeId, false);
                modifications.AddRange(modificationCombi.Modifications);

                foreach (Modification modification in modifications)
                {
                    foreach (LanguageDependentInformation ldi in modification.LangDepInfos)
                    {
                        if (ldi.InformationTypeID == 12)
                        {
                            accessoryCombination.AdditionalText1 = ldi.Content;
                        }
                        else if (ldi.InformationTypeID == 13)
                        {
                            accessoryCombination.AdditionalText2 = ldi.Content;
                        }
                        else if (ldi.InformationTypeID == 14)
                        {
                            accessoryCombination.AdditionalText3 = ldi.Content;
                        }
                        else if (ldi.InformationTypeID == 15)
                        {
                            accessoryCombination.AdditionalText4 = ldi.Content;
                        }
                        else if (ldi.InformationTypeID == 16)
                        {
                            accessoryCombination.AdditionalText5 = ldi.Content;
                        }
                        else if (ldi.InformationTypeID == 17)
                        {
                            accessoryCombination.AdditionalText6 = ldi.Content;
                        }
                        else if (ldi.InformationTypeID == 18)
                        {
                            accessoryCombination.AdditionalText7 = ldi.Content;
                        }
                        else if (ldi.InformationTypeID == 19)
                        {
                            accessoryCombination.AdditionalText8 = ldi.Content;
                        }
                        else if (ldi.InformationTypeID == 20)
                        {
                            accessoryCombination.AdditionalText9 = ldi.Content;
                        }
                        else if (ldi.InformationTypeID == 21)
                        {
                            accessoryCombination.AdditionalText10 = ldi.Content;
                        }
                    }
                }
                accessoryCombinations.Add(accessoryCombination);
            }

            if (accessoryCombinations.Any())
            {
                userProperties.Add(new UserProperty("", 0, "", accessoryCombinations));
            }
        }

        private double GetNumericAttributeData(string replicationId,
            ConcurrentDictionary<string, ArticleAttribute> lsAttributes)
        {
            var data = lsAttributes[replicationId].Data;
            return data == null ? 0.0 : Convert.ToDouble(data);
        }

        private bool GetTaggedAttributeData(string replicationId, ConcurrentDictionary<string, ArticleAttribute> lsAttributes)
        {
            var data = lsAttributes[replicationId].Data;
            return data != null && (bool)data;
        }

        private string GetAdditionalTextName(int languageDependentInfoTypeId)
        {
            switch (languageDependentInfoTypeId)
            {
                case 12: return "AdditionalText1";
                case 13: return "AdditionalText2";
                case 14: return "AdditionalText3";
                case 15: return "AdditionalText4";
                case 16: return "AdditionalText5";
                case 17: return "AdditionalText6";
                case 18: return "AdditionalText7";
                case 19: return "AdditionalText8";
                case 20: return "AdditionalText9";
                case 21: return "AdditionalText10";
                case 26: return "AdditionalText11";
                case 27: return "AdditionalText12";
                case 28: return "AdditionalText13";
                case 29: return "AdditionalText14";
                case 30: return "AdditionalText15";
                case 31: return "AdditionalText16";
                case 32: return "AdditionalText17";
                case 33: return "AdditionalText18";
                case 34: return "AdditionalText19";
                case 35: return "AdditionalText20";
                default: return string.Empty;
            }
        }
    }
}
