using System;
using System.Collections.Generic;
using Structure.LumSearchDataAccess.DataStructure;

namespace Structure.LumSearchDataAccess
{
	/// <summary>
	/// The search attributes of a product database, read and written through its DBA.
	/// </summary>
	public class LumsearchAttributeDataAccess : ILumsearchAttributeDataAccess
	{
		private readonly DBA _dba;

		internal LumsearchAttributeDataAccess(DBA dba)
		{
			_dba = dba;
		}

		public string GetImportedXmlCheckSum() { throw new NotImplementedException(); }
		public AttributeGroup GetLocalizedGroupAttributeInitData(string attributeGroupReplicationId) { throw new NotImplementedException(); }
		public ArticleAttribute GetLocalizedAttributeInitData(string attributeReplicationId) { throw new NotImplementedException(); }
		public void SaveAttributeGroups(IList<AttributeGroup> attributeGroups) { throw new NotImplementedException(); }
		public IEnumerable<ArticleAttribute> GetAttributesByArticleId(int articleId) { throw new NotImplementedException(); }
	}
}
