/*
 * Extension helpers on the ULD interfaces. GetLeos flattens every normal and emergency
 * light-emitting object through nested data items. CreateCopy rebuilds a product from its saved
 * array. RemoveAllLampDatasExcept uses GetLeos to trim each LEO down to one chosen lamp data.
 */
using System;
using System.Collections.Generic;
using Dial.Dialux.LuminaireDataTools;
using Dial.Dialux.UnifiedLuminaireData;

namespace Structure
{
	public static class UldExtensions
	{
		public static void RemoveAllLampDatasExcept(this IProductDisp6 uld, int lampDataToKeepAtIndex)
		{
			foreach (var leo in uld.GetLeos())
			{
				if (lampDataToKeepAtIndex > leo.NrLampData)
				{
					throw new ArgumentException($"Der angegebene Index {lampDataToKeepAtIndex} ist größer als die " +
					                            $"Anzahl der LampDatas {leo.NrLampData} in einem LEO", nameof(lampDataToKeepAtIndex));
				}

				// The kept entry is read before anything is removed. For example, with 3 entries
				// and index 1, index 0 is removed three times and the former index 1 is then added
				// back.
				var kept = leo.LampData[lampDataToKeepAtIndex];

				// n is captured once because NrLampData shrinks with each removal.
				for (int i = 0, n = leo.NrLampData; i < n; i++)
				{
					leo.RemoveLampData(0);
				}

				leo.AddLampData(kept);
			}
		}

		public static IProductDisp6 CreateCopy(this IProductDisp6 uld)
		{
			var creator = new ULDCreatorClass();
			// The source is serialized and a new product is built from those bytes, so later
			// trimming works on the copy.
			object saveable = uld.SaveSafeArray();
			return (IProductDisp6)creator.CreateFromSafearray(ref saveable);
		}

		public static List<ILightEmittingObjDisp8> GetLeos(this IProductDisp6 uld)
		{
			var leos = new List<ILightEmittingObjDisp8>();

			for (int i = 0, n = uld.NrDataItems; i < n; i++)
			{
				leos.AddRange(GetLeos((IDataItemDisp8)uld.DataItem[i]));
			}

			return leos;
		}

		public static List<ILightEmittingObjDisp8> GetLeos(this IDataItemDisp8 dataItem)
		{
			var leos = new List<ILightEmittingObjDisp8>();

			// Order is this item's LEOs, then its emergency LEOs, then child items depth-first;
			// callers that use leos[0] rely on this order.
			for (int i = 0; i < dataItem.NrLightEmittingObj; i++)
			{
				leos.Add((ILightEmittingObjDisp8)dataItem.LightEmittingObj[i]);
			}

			for (int i = 0; i < dataItem.NrEmergencyLightEmittingObj; i++)
			{
				leos.Add((ILightEmittingObjDisp8)dataItem.EmergencyLightEmittingObj[i]);
			}

			for (int i = 0; i < dataItem.NrDataItems; i++)
			{
				leos.AddRange(GetLeos((IDataItemDisp8)dataItem.DataItem[i]));
			}

			return leos;
		}
	}
}
