/*
 * Models one lamp equipment of a luminaire as a Geometry node: lamp count, total load, powers and
 * lumen factors are kept as info values through the inherited GetDialDefinedInfoValue and
 * SetDialDefinedInfoValue, and each getter passes its own fallback. The photometry file sits in
 * the inherited Files list and is found by NodeSubType 3. Equipments sort by SortNo and then by
 * ID, and SortNo 0 marks the default one. Check, ToString and CreateHash all build on NoLamps and
 * TotalLoad.
 */
using System;
using Dial.Data.OleDatabases;
using Dial.Dialux.UnifiedLuminaireData;
using Dial.Security.Cryptography;
using Microsoft.Win32;
using Structure.Serializables;

namespace Structure
{
	[Serializable]
	public class Equipment : Geometry, IComparable<Equipment>
	{
		/// <summary>
		/// Sorts by SortNo and lets ID break ties, so SortNo 2/ID 5 comes before SortNo 2/ID 9,
		/// while any SortNo 1 comes before both.
		/// </summary>
		public int CompareTo(Equipment other)
		{
			var result = SortNo.CompareTo(other.SortNo);

			if (result == 0)
			{
				return ID.CompareTo(other.ID);
			}
			else
			{
				return result;
			}
		}

		/// <summary>
		/// Replaces the first non-null entry with NodeSubType 3 in place, so its position in Files
		/// is kept. The file is appended only when no such entry exists and the new file is not
		/// null.
		/// </summary>
		private void SetPhotometryFile(File photometryFile)
		{
			bool replaced = false;
			for (int i = 0; i < Files.Count; i++)
			{
				// Null slots are skipped, so a list like [null, photometry] still replaces index
				// 1.
				if (Files[i] != null && Files[i].NodeSubType == 3)
				{
					// photometry
					Files[i] = photometryFile;
					replaced = true;
					break;
				}
			}

			if (!replaced && photometryFile != null)
				Files.Add(photometryFile);
		}

		/// <summary>
		/// The flag is stored as a number, 1 or 0; the getter turns it back into a bool by
		/// comparing it with 1.
		/// </summary>
		private void SetLampCanOverridePhotometry(bool lampCanOverridePhotometry)
		{
			int temp = 0;

			if (lampCanOverridePhotometry) temp = 1;

			SetDialDefinedInfoValue(StructureEnums.InfoTypes.DIAL_LUMINAIRE_ITEM_LEDLM_MK, temp);
		}

		private void SetFluxCorrectionFactor(double correctionFactor)
		{
			SetDialDefinedInfoValue(StructureEnums.InfoTypes.XRVEquipmentFluxCorrectionFactor, correctionFactor);
		}

		private void SetChargingPower(double chargingPower)
		{
			SetDialDefinedInfoValue(StructureEnums.InfoTypes.DIAL_ACCUMULATOR_FA_EVG_LSTDCP, chargingPower);
		}

		private void SetStandbyPower(double standbyPower)
		{
			SetDialDefinedInfoValue(StructureEnums.InfoTypes.DIAL_ACCUMULATOR_FA_EVG_LSTSBP, standbyPower);
		}

		private void SetTotalLoad(double totalLoad)
		{
			SetDialDefinedInfoValue(StructureEnums.InfoTypes.XRVEquipmentTotalLoad, totalLoad);
		}

		public override string ToString()
		{
			// The EBLF suffix appears only when the factor differs from 1 by more than 1e-5. For
			// example, 2 lamps, 58 W and factor 0.5 give "2x Lamp (58W) (EBLF: 0.500)", while
			// factor 1 gives "2x Lamp (58W)".
			if (Math.Abs(this.EmergencyBallastLumenFactor - 1d) > 0.00001d)
				return $"{this.NoLamps}x Lamp ({this.TotalLoad}W) (EBLF: {this.EmergencyBallastLumenFactor.ToString("0.000")})";
			else
				return $"{this.NoLamps}x Lamp ({this.TotalLoad}W)";
		}

		public bool IsDefault {
			get
			{
				// A SortNo of 0 marks the default equipment, which CompareTo places ahead of
				// positive SortNo values.
				return SortNo == 0; 
			}
		}

		public double FluxCorrectionFactor
		{
			// Falls back to 1, the same neutral factor the EBLF check in ToString compares
			// against.
			get { return GetDialDefinedInfoValue(StructureEnums.InfoTypes.XRVEquipmentFluxCorrectionFactor, 1d); }
			set { SetFluxCorrectionFactor(value); }
		}

		public double EmergencyBallastLumenFactor
		{
			get { return GetDialDefinedInfoValue(StructureEnums.InfoTypes.DIAL_ACCUMULATOR_UNIVERSAL_BALLLUXFACT, 1d); }
			set { SetDialDefinedInfoValue(StructureEnums.InfoTypes.DIAL_ACCUMULATOR_UNIVERSAL_BALLLUXFACT, value); }
		}

		public double StandbyPower
		{
			get { return GetDialDefinedInfoValue(StructureEnums.InfoTypes.DIAL_ACCUMULATOR_FA_EVG_LSTSBP, 0d); }
			set { SetStandbyPower(value); }
		}

		public double ChargingPower
		{
			get { return GetDialDefinedInfoValue(StructureEnums.InfoTypes.DIAL_ACCUMULATOR_FA_EVG_LSTDCP, 0d); }
			set { SetChargingPower(value); }
		}

		public int NoLamps
		{
			// The value is stored as a double and cast back, so a fractional stored value is
			// truncated toward zero.
			get { return (int) GetDialDefinedInfoValue(StructureEnums.InfoTypes.XRVEquipmentNoLamps, 0d); }
			set { SetDialDefinedInfoValue(StructureEnums.InfoTypes.XRVEquipmentNoLamps, value); }
		}

		public bool LampCanOverridePhotometry
		{
			get { return Convert.ToInt32(GetDialDefinedInfoValue(StructureEnums.InfoTypes.DIAL_LUMINAIRE_ITEM_LEDLM_MK, 0d)) == 1; }
			set { SetLampCanOverridePhotometry(value); }
		}

		public string Position
		{
			get { return GetDialDefinedInfoValue(StructureEnums.InfoTypes.DIAL_EQUIPMENT_POSITION_MK, string.Empty); }
			set { SetDialDefinedInfoValue(StructureEnums.InfoTypes.DIAL_EQUIPMENT_POSITION_MK, value);}
		}

		public double TotalLoad
		{
			get { return GetDialDefinedInfoValue(StructureEnums.InfoTypes.XRVEquipmentTotalLoad, 0d); }
			set { SetTotalLoad(value); }
		}

		public File PhotometryFile
		{
			get
			{
				// Returns the first non-null file with NodeSubType 3, or null when there is none.
				foreach (File file in Files)
				{
					if (file != null && file.NodeSubType == 3)
						return file;
				}

				return null;
			}
			set { SetPhotometryFile(value); }
		}

		public int StandardLampID
		{
			// -1 is the fallback when no standard lamp ID is stored.
			get { return Convert.ToInt32(GetDialDefinedInfoValue(StructureEnums.InfoTypes.Dial_EQUIPMENT_STANDARD_LAMP_ID, -1)); }
			set { SetDialDefinedInfoValue(StructureEnums.InfoTypes.Dial_EQUIPMENT_STANDARD_LAMP_ID, value); }
		}

		/// <summary>
		/// Sets both the node type and the Equipment subtype, because the base Geometry constructor
		/// sets only the node type.
		/// </summary>
		public Equipment()
		{
			NodeType = (int)StructureEnums.Nodes.Geometry;
			NodeSubType = (int)StructureEnums.SubTypeGeometry.Equipment;
		}

		/// <summary>Constructor for creation of equipments within aiming or such</summary>
		/// <param name="id"></param>
		/// <param name="noLamps"></param>
		/// <param name="totalLoad"></param>
		public Equipment(int id, int noLamps, double totalLoad)
		{
			ID = id;
			NodeType = (int)StructureEnums.Nodes.Geometry;
			NodeSubType = (int)StructureEnums.SubTypeGeometry.Equipment;

			// These setters go through the info-value store, so they run after the node type and
			// ID are set.
			NoLamps = noLamps;
			TotalLoad = totalLoad;
		}

		public bool Check()
		{
			// Valid only when both the load and the lamp count are strictly positive; zero counts
			// as invalid.
			if (TotalLoad <= 0 || NoLamps <= 0)
				return false;

			return true;
		}

		/// <summary>Creates a hash based on number of lamps and total load</summary>
		/// <returns></returns>
		public string CreateHash()
		{
			// Invariant culture keeps the decimal point fixed, so 2 lamps at 36.5 W always hash
			// the string "2x36.5" whatever the machine locale.
			return MD5Hash.ComputeHash(NoLamps + "x" + TotalLoad.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
	}
}
