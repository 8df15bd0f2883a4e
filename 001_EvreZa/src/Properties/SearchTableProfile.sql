WITH RECURSIVE
Below (ArticleNodeId, NodeId) AS (
    SELECT Node.ID, Node.ID FROM Node WHERE Node.NodeTypeID = 4
    UNION
    SELECT Below.ArticleNodeId, NodeLink.ChildID FROM Below INNER JOIN NodeLink ON NodeLink.ParentID = Below.NodeId
),
Texts (NodeId, TypeId, Language, Value) AS (
    SELECT LanguageDependentInfoLink.ParentID, LanguageDependentInfo.LanguageDependentInfoTypeID,
        COALESCE(LanguageDependentInfoTranslation.LangID, LanguageDependentInfo.LangID),
        COALESCE(LanguageDependentInfoTranslation.Content, LanguageDependentInfo.Content)
    FROM LanguageDependentInfoLink
    INNER JOIN LanguageDependentInfo ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID
    LEFT JOIN LanguageDependentInfoTranslation ON LanguageDependentInfoTranslation.LanguageDependentInfoID = LanguageDependentInfo.ID
        AND LanguageDependentInfoTranslation.LangID = [Language:]
)
SELECT Texts.Language AS Language, 'Article' AS ProductPart,
    CASE Texts.TypeId WHEN 0 THEN 'Name' WHEN 1 THEN 'Number' WHEN 2 THEN 'DescriptionText' ELSE 'AdditionalText1' END AS Category,
    Texts.Value AS Value, NULL AS NumericValue, Node.ID AS ParentId, Node.ID AS ArticleNodeId, 0 AS Id
FROM Node INNER JOIN Texts ON Texts.NodeId = Node.ID
WHERE Node.NodeTypeID = 4 AND Texts.TypeId IN (0, 1, 2, 12)
UNION ALL
SELECT 0, 'Article', CASE FileNode.NodeSubTypeID WHEN 1 THEN 'Picture' ELSE 'AdditionalPicture' END, NULL, NULL, Node.ID, Node.ID, FileNode.ID
FROM Node INNER JOIN NodeLink ON NodeLink.ParentID = Node.ID INNER JOIN Node AS FileNode ON FileNode.ID = NodeLink.ChildID
WHERE Node.NodeTypeID = 4 AND FileNode.NodeTypeID = 5 AND FileNode.NodeSubTypeID IN (1, 60)
UNION ALL
SELECT 0, 'Article', 'DimensionOfFirstDataItem', GeometryData.SizeX || ';' || GeometryData.SizeY || ';' || GeometryData.SizeZ, NULL,
    FirstDataItem.ArticleNodeId, FirstDataItem.ArticleNodeId, 0
FROM (SELECT Below.ArticleNodeId, MIN(Below.NodeId) AS NodeId FROM Below INNER JOIN Node ON Node.ID = Below.NodeId
        WHERE Node.NodeTypeID = 1 AND Node.NodeSubTypeID = 5 GROUP BY Below.ArticleNodeId) AS FirstDataItem
INNER JOIN Link ON Link.ParentID = FirstDataItem.NodeId AND Link.ChildTableNameId = 5
INNER JOIN GeometryData ON GeometryData.ID = Link.ChildID
UNION ALL
SELECT Texts.Language, 'Group' || GroupNode.NodeSubTypeID, 'Name', Texts.Value, NULL, GroupNode.ID, ArticleNode.ID, 0
FROM Node AS GroupNode INNER JOIN NodeLink ON NodeLink.ParentID = GroupNode.ID
INNER JOIN Node AS ArticleNode ON ArticleNode.ID = NodeLink.ChildID
INNER JOIN Texts ON Texts.NodeId = GroupNode.ID
WHERE GroupNode.NodeTypeID = 13 AND ArticleNode.NodeTypeID = 4 AND Texts.TypeId = 0
UNION ALL
SELECT 0, 'Group' || GroupNode.NodeSubTypeID, 'Picture', NULL, NULL, GroupNode.ID, ArticleNode.ID, FileNode.ID
FROM Node AS GroupNode INNER JOIN NodeLink ON NodeLink.ParentID = GroupNode.ID
INNER JOIN Node AS ArticleNode ON ArticleNode.ID = NodeLink.ChildID
INNER JOIN NodeLink AS FileLink ON FileLink.ParentID = GroupNode.ID
INNER JOIN Node AS FileNode ON FileNode.ID = FileLink.ChildID
WHERE GroupNode.NodeTypeID = 13 AND ArticleNode.NodeTypeID = 4 AND FileNode.NodeTypeID = 5 AND FileNode.NodeSubTypeID = 1
UNION ALL
SELECT 0, 'Lamp', 'Flux', NULL, LampData.Flux, LampNode.ID, Below.ArticleNodeId, LampData.ID
FROM Below INNER JOIN Node AS LampNode ON LampNode.ID = Below.NodeId
INNER JOIN Link ON Link.ParentID = LampNode.ID AND Link.ChildTableNameId = 3
INNER JOIN LampData ON LampData.ID = Link.ChildID
WHERE LampNode.NodeTypeID = 1 AND LampNode.NodeSubTypeID = 2
UNION ALL
SELECT 0, 'Lamp', 'Power', NULL, LampData.Load, LampNode.ID, Below.ArticleNodeId, LampData.ID
FROM Below INNER JOIN Node AS LampNode ON LampNode.ID = Below.NodeId
INNER JOIN Link ON Link.ParentID = LampNode.ID AND Link.ChildTableNameId = 3
INNER JOIN LampData ON LampData.ID = Link.ChildID
WHERE LampNode.NodeTypeID = 1 AND LampNode.NodeSubTypeID = 2
