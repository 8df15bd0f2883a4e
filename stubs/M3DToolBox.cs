// Plain stand-in for the host program's 3D model reader (Dial.Dialux.M3DToolBox). It reads a model
// format of its own: UTF-8 text, one line a light-emitting object,
// "name;sizeX;sizeY;sizeZ;rotX;rotY;rotZ" (numbers with a decimal point). An M4D model is one data
// item, without a name, holding those objects. Bytes that are not in that format describe nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Dial.Dialux.M3DToolBox
{
	public interface IStaticCollection : IEnumerable
	{
		int Count { get; }
		object this[int index] { get; }
	}

	public interface ILEODescr
	{
		string Name { get; }
		int Shape2D { get; }
		object Size { get; }
		object Position { get; }
		object Rotation { get; }
	}

	public interface IDataItemDescr3
	{
		string Name { get; }
		object LEODescrs { get; }
	}

	public interface IM3DDescr3
	{
		void LoadSafeArray(ref object content);
		object LEODescrs { get; }
	}

	/// <summary>
	/// A fixed, read-only collection of descriptions.
	/// </summary>
	internal class StaticCollection : IStaticCollection
	{
		private readonly List<object> _items;

		internal StaticCollection(IEnumerable<object> items)
		{
			_items = items.ToList();
		}

		public int Count { get { return _items.Count; } }
		public object this[int index] { get { return _items[index]; } }
		public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
	}

	/// <summary>
	/// A light-emitting object of a model: name, size and rotation; no shape, at the origin. Public,
	/// as the descriptions are reached through dynamic calls.
	/// </summary>
	public class LEODescr : ILEODescr
	{
		internal LEODescr(string name, double[] size, double[] rotation)
		{
			Name = name;
			Size = size.Cast<object>().ToArray();
			Rotation = rotation.Cast<object>().ToArray();
		}

		public string Name { get; }
		public int Shape2D { get { return 0; } }
		public object Size { get; }
		public object Position { get { return new object[] { 0.0, 0.0, 0.0 }; } }
		public object Rotation { get; }

		/// <summary>
		/// The objects the model bytes describe; none when a line is not in the format.
		/// </summary>
		internal static List<ILEODescr> Read(object content)
		{
			if (content == null) throw new ArgumentNullException(nameof(content));
			var leos = new List<ILEODescr>();
			var lines = Encoding.UTF8.GetString((byte[])content).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string line in lines)
			{
				string[] fields = line.Split(';');
				var numbers = new double[6];
				if (fields.Length != 7 || fields[0].Length == 0
					|| !fields.Skip(1).Select((f, i) => double.TryParse(f, NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i])).All(ok => ok))
				{
					return new List<ILEODescr>();
				}
				leos.Add(new LEODescr(fields[0], numbers.Take(3).ToArray(), numbers.Skip(3).ToArray()));
			}
			return leos;
		}
	}

	public class DataItemDescr : IDataItemDescr3
	{
		private readonly List<ILEODescr> _leos;

		internal DataItemDescr(List<ILEODescr> leos)
		{
			_leos = leos;
		}

		public string Name { get { return string.Empty; } }
		public object LEODescrs { get { return new StaticCollection(_leos); } }
	}

	public class M3DDescr : IM3DDescr3
	{
		private List<ILEODescr> _leos = new List<ILEODescr>();

		public void LoadSafeArray(ref object content)
		{
			_leos = LEODescr.Read(content);
		}

		public object LEODescrs { get { return new StaticCollection(_leos); } }
	}

	public class M4DDescr
	{
		private List<IDataItemDescr3> _dataItems = new List<IDataItemDescr3>();

		public void LoadSafeArray(ref object content)
		{
			var leos = LEODescr.Read(content);
			_dataItems = leos.Count == 0 ? new List<IDataItemDescr3>() : new List<IDataItemDescr3> { new DataItemDescr(leos) };
		}

		public object DataItemDescrs { get { return new StaticCollection(_dataItems); } }
	}
}
