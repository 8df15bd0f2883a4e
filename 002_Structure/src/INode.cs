using System.Collections.Generic;

namespace Structure
{
    /// <summary>
    /// Defines properties of graph nodes
    /// </summary>
    interface INode
    {
        /// <summary>
        /// Parent nodes in a graph
        /// </summary>
        List<BasicObject> Parents { get; set; }
    }
}
