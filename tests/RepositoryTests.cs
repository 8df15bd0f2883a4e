/*
 * Exercises TemplateRepository end to end against a new test database. A template with one
 * sub-node, a dial-defined lamp-count value and a German translation is saved inside a
 * transaction, read back, changed and saved again, then deleted. Each step is checked through the
 * repository itself, and a direct NodeLink query at the end confirms that no links remain under
 * parent 1.
 */
using System.Collections.Generic;
using System.Linq;
using Structure;
using Structure.Repositories;
using Xunit;

namespace Tests
{
	public class RepositoryTests
	{
		[Fact]
		public void TemplateRepositorySavesUpdatesListsAndDeletesTemplates()
		{
			// Seeds node 1 and nodes 40 and 41 of type 4, so both sub-node ids that the template
			// links to exist in Node.
			var dba = new DBA(TestDatabase.Create("INSERT INTO Node (ID, NodeTypeID) VALUES (1, 0), (40, 4), (41, 4);"));
			dba.OpenDBConnection();
			var repository = new TemplateRepository(dba);
			var template = new Template { SubNodes = new List<Node> { new Node { Id = 40 } } };
			template.SetDialDefinedInfoValue(StructureEnums.InfoTypes.XRVEquipmentNoLamps, 2d);
			template.LangDepInfos.Add(new LanguageDependentInformation { InformationTypeID = 0, Content = "Office", Translations = { { 1031, "Büro" } } });

			dba.BeginTransaction();
			// The returned id is reused by GetTemplate, the second save and DeleteTemplate.
			int id = repository.SaveTemplate(template, true);
			dba.EndTransaction();

			var saved = repository.GetTemplate(id, false);
			// 27 is both the saved sub-type and the filter passed to GetTemplateList below.
			Assert.Equal(27, saved.NodeSubType);
			Assert.Equal(2d, saved.GetDialDefinedInfoValue(StructureEnums.InfoTypes.XRVEquipmentNoLamps, 0d));
			Assert.Equal("Büro", saved.GetName(1031));
			Assert.Equal(new[] { 40 }, saved.SubNodes.Select(n => n.Id));

			saved.SubNodes = new List<Node> { new Node { Id = 41 } };
			saved.SetDialDefinedInfoValue(StructureEnums.InfoTypes.XRVEquipmentNoLamps, 3d);
			// The second save must return the same id, so it updates the template rather than
			// adding one; Single below would fail on a second row.
			Assert.Equal(id, repository.SaveTemplate(saved, false));

			var updated = repository.GetTemplateList(27, false).Single();
			Assert.Equal(3d, updated.GetDialDefinedInfoValue(StructureEnums.InfoTypes.XRVEquipmentNoLamps, 0d));
			Assert.Equal(new[] { 41 }, updated.SubNodes.Select(n => n.Id));
			// Without a language, GetName yields the Content "Office", while 1031 gave the
			// translation.
			Assert.Equal("Office", updated.GetName());

			repository.DeleteTemplate(id, false);
			// After deletion GetTemplate returns an object with ID -1 rather than null.
			Assert.Equal(-1, repository.GetTemplate(id, false).ID);
			Assert.Empty(repository.GetTemplateList(27, false));
			Assert.Equal(0, dba.ExecuteDBQuery("SELECT * FROM NodeLink WHERE ParentID = 1").Rows.Count);
			dba.CloseDBConnection();
		}
	}
}
