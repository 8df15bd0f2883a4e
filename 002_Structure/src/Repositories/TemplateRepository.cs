/*
 * Stores template nodes in a node-and-link database. Each method resolves StructureRepository from
 * Locator, and listing also runs one direct OleDb query. A template is a node carrying an
 * information list, a language-dependent information list and links to sub-nodes. Saving creates
 * or rewrites all three, loading reads them back, and deleting removes links before the node
 * itself. The transaction flag is passed to the repository calls that accept it.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using Dial.Data.OleDatabases;

namespace Structure.Repositories
{
    class TemplateRepository : DataRepository
    {
        public TemplateRepository(DBI dbi) : base(dbi)
        {
        }

        /// <summary>
        /// An ID of −1 marks an unsaved template: a node is created, its lists are saved, its
        /// sub-nodes are linked and the node is linked under UserDatasets. Any other ID is updated
        /// by deleting its info links, language-dependent info links and node links, then writing
        /// them again from the template. Returns the new or unchanged ID.
        /// </summary>
        public int SaveTemplate(Template template, bool transaction)
        {
            StructureRepository repo = Locator.Resolve<StructureRepository>();

            if (template.ID == -1)
            {
                if (template.NodeSubType == 0)
                {
                    // A subtype of 0 is replaced by 27 before the node is created, so the stored
                    // node never has subtype 0 through this path.
                    template.NodeSubType = 27;
                }
                template.ID = repo.CreateNewNode((int)StructureEnums.Nodes.Template, template.NodeSubType, string.Empty, transaction);                
                repo.SaveInformationList(template, transaction);
                repo.SaveLangDepInfoList(template, transaction);

                foreach (var node in template.SubNodes)
                {
                    // Unlike the surrounding calls, CreateLinkIfNotExists takes no transaction
                    // flag.
                    repo.CreateLinkIfNotExists(template.ID, StructureEnums.TableNames.NTE_NOD, node.Id, StructureEnums.TableNames.NTE_NOD);                    
                }

                // The UserDatasets link is made only on creation; the update branch does not
                // create it.
                repo.CreateLinkIfNotExists((int)StructureEnums.NodeTyps.UserDatasets, StructureEnums.TableNames.NTE_NOD, template.ID, StructureEnums.TableNames.NTE_NOD);
            }
            else
            {
                // Deleting first makes the save a replacement rather than a merge: a sub-node no
                // longer in template.SubNodes loses its link.
                repo.DeleteAllInfoLinks(template.ID, transaction); //clean up
                repo.DeleteAllLangDepInfoLinks(template.ID, transaction);
                repo.DeleteAllNodeLinks(template.ID, transaction);
                
                repo.SaveInformationList(template, transaction); //save data
                repo.SaveLangDepInfoList(template, transaction);
                foreach (var node in template.SubNodes)
                {
                    repo.CreateLinkIfNotExists(template.ID, StructureEnums.TableNames.NTE_NOD, node.Id, StructureEnums.TableNames.NTE_NOD);
                }               
            }

            return template.ID;
        }

        /// <summary>
        /// Clears info links, language-dependent info links, node links, and links removed by
        /// DeleteNodeLinks, then deletes the node row last.
        /// </summary>
        public void DeleteTemplate(int nodeID, bool transaction)
        {
            StructureRepository repo = Locator.Resolve<StructureRepository>();
            repo.DeleteAllInfoLinks(nodeID, transaction);
            repo.DeleteAllLangDepInfoLinks(nodeID, transaction);
            repo.DeleteAllNodeLinks(nodeID, transaction);
            repo.DeleteNodeLinks(nodeID, transaction);
            repo.DeleteNode(nodeID, transaction);
        }

        /// <summary>
        /// If the node is not a template node, a new empty Template is returned rather than null,
        /// with its default ID and no data. Language-dependent info is read with 0 as the second
        /// argument.
        /// </summary>
        public Template GetTemplate(int nodeID, bool transaction)
        {
            StructureRepository repo = Locator.Resolve<StructureRepository>();
            Template template = new Template();

            if (repo.GetNodeTypeId(nodeID, transaction) == (int)StructureEnums.Nodes.Template)
            {
                template.ID = nodeID;
                template.NodeSubType = repo.GetNodeSubTypeId(nodeID, transaction);
                template.Infos = repo.GetInformationList(nodeID, transaction);
                template.LangDepInfos = repo.GetLanguageDependentInformationList(nodeID, 0, transaction);
                template.SubNodes = repo.GetSubNodes(nodeID, transaction);
            }
            return template;
        }

        /// <summary>
        /// Selects the IDs of template nodes with the given subtype, then loads each one through
        /// GetTemplate. One list therefore costs this query plus several repository reads per
        /// template, and an empty result gives an empty list.
        /// </summary>
        public List<Template> GetTemplateList(int nodeSubType, bool transaction)
        {
            var list = new List<Template>();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> queryParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();

            OleDatabaseCommandParameter nodeTypeIDParameter = new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int) StructureEnums.Nodes.Template);
            OleDatabaseCommandParameter subTypeIDParameter = new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, nodeSubType);
            queryParameters.Add(nodeTypeIDParameter);
            queryParameters.Add(subTypeIDParameter);

            var table = ExecuteDBQuery(@"SELECT Node.ID FROM Node
            WHERE Node.NodeTypeID=[NodeTypeID:] AND Node.NodeSubTypeID=[NodeSubTypeID:]", queryParameters, transaction);

           
            foreach (var row in table.Rows)
            {
                // Rows are enumerated as object, so each is cast to DataRow before the ID column
                // is read and converted to int.
                var id = Convert.ToInt32((row as System.Data.DataRow)["ID"]);
                list.Add(GetTemplate(id, transaction));
            }

            return list;
        }
    }
}
