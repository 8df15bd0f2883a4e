using System;
using System.Collections.Generic;
using System.Linq;

namespace Structure
{
	/// <summary>
	/// A file node: its name, its content and its subtype (3 photometry, 6 3D model, 60 additional
	/// product picture).
	/// </summary>
	[Serializable]
	public class File : BasicObject, ICloneable
	{
		public string FileName { get; set; }
		public byte[] BinaryContent { get; set; }

		public File()
		{
			NodeType = (int)StructureEnums.Nodes.File;
		}

		/// <summary>
		/// A copy that shares nothing with this file.
		/// </summary>
		public object Clone()
		{
			var copy = (File)MemberwiseClone();
			copy.BinaryContent = BinaryContent == null ? null : (byte[])BinaryContent.Clone();
			copy.Infos = Infos.Select(i => i.Copy()).ToList();
			copy.LangDepInfos = LangDepInfos.Select(i => i.Copy()).ToList();
			return copy;
		}
	}
}
