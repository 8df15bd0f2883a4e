/*
 * Holds one light emitting object inside a product and its data item, and loads photometry into it
 * from a file or from bytes. Each load copies the object's CPlane, GAngle and I2 arrays into
 * PhotoTable. Rotate180AroundC0C180 transforms PhotoTable, re-sorts it and writes it back into the
 * same arrays. GetPhotometry then saves the object as bytes and can fill in two empty header
 * lines. A load has to come before rotating or exporting, because the default constructor leaves
 * the object empty.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dial.Dialux.UnifiedLuminaireData;

namespace Structure
{
    public class WorkingPhotometricObject
    {
        #region Private Members

        /// <summary>
        /// Sorting a list of these orders it by Key alone, so each Value moves with its key when
        /// the angles are re-sorted after rotation.
        /// </summary>
        private class KVP<T1, T2> : IComparable<KVP<T1, T2>> where T1 : IComparable<T1>
        {
            public KVP(T1 key, T2 value)
            {
                Key = key;
                Value = value;
            }

            public T1 Key { get; set; }
            public T2 Value { get; set; }

            public int CompareTo(KVP<T1, T2> other)
            {
                return Key.CompareTo(other.Key);
            }
        }

        private readonly IProduct _product = new ProductClass();
        private readonly IDataItem _dataItem = new DataItemClass();
        private readonly LightEmittingObj _leo = new LightEmittingObjClass();
        /// <summary>
        /// Each entry pairs a CPlane value with that plane's list of (GAngle, I2) pairs. It is
        /// rebuilt on every load and read back by the rotation.
        /// </summary>
        private readonly List<KVP<double, List<KVP<double, double>>>> PhotoTable = new List<KVP<double, List<KVP<double, double>>>>();

        #endregion

        #region Constructors

        public WorkingPhotometricObject()
        {
            // Every constructor links the data item and the LEO into the product before any load,
            // in the same order.
            _product.AddDataItem(_dataItem);
            _dataItem.AddLightEmittingObj(_leo);
            
        }

        public WorkingPhotometricObject(string fileName)
        {
            _product.AddDataItem(_dataItem);
            _dataItem.AddLightEmittingObj(_leo);
            LoadFromFile(fileName);
        }

        public WorkingPhotometricObject(byte[] content)
        {
            _product.AddDataItem(_dataItem);
            _dataItem.AddLightEmittingObj(_leo);
            LoadFromBytes(content);
        }

        #endregion

        #region Private Methods

        public void LoadFromFile(string fileName)
        {
            _leo.LoadFile(fileName);
            ConvertToPhotoTable();
        }

        private void ConvertToPhotoTable()
        {
            // The Clear lets a second load replace the table instead of appending to it. This
            // keeps PhotoTable.Count equal to NrCPlanes, which the rotation's write-back relies
            // on.
            PhotoTable.Clear();
            for (int C = 0; C < _leo.PhotometricObj.NrCPlanes; C++)
            {
                var GList = new List<KVP<double, double>>();

                for (int G = 0; G < _leo.PhotometricObj.NrGAngles; G++)
                {
                    GList.Add(new KVP<double, double>(_leo.PhotometricObj.GAngle[G], _leo.PhotometricObj.I2[C, G]));
                }
                PhotoTable.Add(new KVP<double, List<KVP<double, double>>>(_leo.PhotometricObj.CPlane[C], GList));
            }
        }

        public void LoadFromBytes(byte[] content)
        {
            // The loader takes its argument by ref as object, so the array is passed through a
            // local object variable.
            object o = content;
            _leo.LoadFromSafearray(ref o);
            ConvertToPhotoTable();
        }

        #endregion

        #region Public Methods

        public void Rotate180AroundC0C180()
        {           
            for (int C = 0; C < PhotoTable.Count; C++)
            {
                // A CPlane value of 0 becomes 360 and is folded back to 0. A value of 90 becomes
                // 270.
                PhotoTable[C].Key = 360 - PhotoTable[C].Key;
                if (PhotoTable[C].Key >= 360)
                    PhotoTable[C].Key -= 360;

                for (int G = 0; G < PhotoTable[C].Value.Count; G++)
                {
                    // A GAngle value of 30 becomes 150. Values above 180 go negative and get 360
                    // added, so 200 becomes -20 and then 340.
                    PhotoTable[C].Value[G].Key = 180 - PhotoTable[C].Value[G].Key;
                    if (PhotoTable[C].Value[G].Key < 0)
                        PhotoTable[C].Value[G].Key += 360.0;
                }
                PhotoTable[C].Value.Sort();
            }
            // The planes are re-sorted after every gamma list has been sorted, so index C in
            // PhotoTable again matches index C in the arrays.
            PhotoTable.Sort();

            for (int C = 0; C < _leo.PhotometricObj.NrCPlanes; C++)
            {
                _leo.PhotometricObj.CPlane[C] = PhotoTable[C].Key;
            }

            for (int G = 0; G < _leo.PhotometricObj.NrGAngles; G++)
            {
                // The GAngle array is taken from the first plane only, so all planes are expected
                // to share the same sorted gamma angles.
                _leo.PhotometricObj.GAngle[G] = PhotoTable[0].Value[G].Key;
            }

            for (int C = 0; C < _leo.PhotometricObj.NrCPlanes; C++)
            {
                for (int G = 0; G < _leo.PhotometricObj.NrGAngles; G++)
                {
                    _leo.PhotometricObj.I2[C, G] = PhotoTable[C].Value[G].Value;
                }
            }

            // EtaB is replaced by 100 minus itself, so 70 becomes 30. EtaA is left unchanged.
            _leo.PhotometricObj.EtaB = 100.0 - _leo.PhotometricObj.EtaB;
        }

        public double EtaB
        {
            get { return _leo.PhotometricObj.EtaB; }
        }

        public double EtaA
        {
            get { return _leo.PhotometricObj.EtaA; }
        }

        public byte[] GetPhotometry(bool addDMTInfo, string newFileName)
        {
            var content = (byte[]) _leo.SaveAsSafearray(1);

            if (addDMTInfo)
            {
                //UTF-8
                Encoding encoding;
                // A UTF-8 byte order mark chooses UTF-8; otherwise the text is read as ISO-8859-1,
                // which keeps every byte as it is.
                if (content[0] == 0xef && content[1] == 0xbb && content[2] == 0xbf)
                {
                    encoding = new UTF8Encoding();
                }
                else //single byte encoding
                {
                    encoding = Encoding.GetEncoding(28591);
                }
                // The split and the indexing below need at least three bytes and at least twelve
                // CRLF-separated lines. Otherwise indexing throws.
                var strContent = encoding.GetString(content);
                var strs = strContent.Split(new[] {"\r\n"}, StringSplitOptions.None);
                // An empty entry at index 10 takes newFileName when one is given, and an empty
                // entry at index 11 gets a fixed text. Non-empty entries are never overwritten.
                if (string.IsNullOrEmpty(strs[10]) && !string.IsNullOrEmpty(newFileName))
                {
                    strs[10] = newFileName;
                }
                if (string.IsNullOrEmpty(strs[11]))
                {
                    strs[11] = "DIALux Database Editor";
                }
                var stringBuilder = new StringBuilder();
                foreach (var str in strs)
                {
                    // AppendLine joins the lines with Environment.NewLine and also ends the last
                    // line with it.
                    stringBuilder.AppendLine(str);
                }
                content = encoding.GetBytes(stringBuilder.ToString());
            }
            return content;
        }

        #endregion
    }
}
