// Plain stand-in for the host program's 3D model reader (Dial.Dialux.M3DToolBox). It accepts the
// model bytes and describes no light-emitting objects and no data items, so the code takes its
// no-model path.
using System;
using System.Collections;
using System.Collections.Generic;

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

	public class M3DDescr : IM3DDescr3
	{
		public void LoadSafeArray(ref object content) { throw new NotImplementedException(); }
		public object LEODescrs { get { throw new NotImplementedException(); } }
	}

	public class M4DDescr
	{
		public void LoadSafeArray(ref object content) { throw new NotImplementedException(); }
		public object DataItemDescrs { get { throw new NotImplementedException(); } }
	}
}
