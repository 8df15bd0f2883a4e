// Plain stand-in for the host program's 3D model reader (Dial.Dialux.M3DToolBox). It accepts the
// model bytes and describes no light-emitting objects and no data items, so the code takes its
// no-model path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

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

	public class M3DDescr : IM3DDescr3
	{
		public void LoadSafeArray(ref object content)
		{
			if (content == null) throw new ArgumentNullException(nameof(content));
		}

		/// <summary>
		/// The stand-in reads no model, so there are no LEO descriptions.
		/// </summary>
		public object LEODescrs { get { return new StaticCollection(new ILEODescr[0]); } }
	}

	public class M4DDescr
	{
		public void LoadSafeArray(ref object content)
		{
			if (content == null) throw new ArgumentNullException(nameof(content));
		}

		/// <summary>
		/// The stand-in reads no model, so there are no data item descriptions.
		/// </summary>
		public object DataItemDescrs { get { return new StaticCollection(new IDataItemDescr3[0]); } }
	}
}
