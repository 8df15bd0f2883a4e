using System.Windows.Media;

namespace EvreZa
{
    /// <summary>
    /// Data sheet representation.
    /// </summary>
    public class DataSheet
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataSheet"/> class.
        /// </summary>
        public DataSheet()
        {
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the article node identifier.
        /// </summary>
        /// <value>The article node identifier.</value>
        public int ArticleNodeId { get; set; }

        /// <summary>
        /// Gets or sets the picture identifier.
        /// </summary>
        /// <value>The picture identifier.</value>
        public int PictureId { get; set; }

        /// <summary>
        /// Gets or sets the picture.
        /// </summary>
        /// <value>The picture.</value>
        public ImageSource Picture { get; set; }

        /// <summary>
        /// Gets or sets the additional picture.
        /// </summary>
        /// <value>
        /// The additional picture.
        /// </value>
        public ImageSource AdditionalPicture { get; set; }

        /// <summary>
        /// Gets or sets the light distribution curve.
        /// </summary>
        /// <value>
        /// The light distribution curve.
        /// </value>
        public ImageSource LightDistributionCurve { get; set; }

        /// <summary>
        /// Gets or sets the typology index.
        /// </summary>
        /// <value>The typology index.</value>
        public string TypologyIndex { get; set; }

        /// <summary>
        /// Gets or sets the family which the article belongs to.
        /// </summary>
        /// <value>The family.</value>
        public string Family { get; set; }
        
        /// <summary>
        /// Gets or sets the subfamily which the article belongs to.
        /// </summary>
        /// <value>The subfamily.</value>
        public string SubFamily { get; set; }
        
        /// <summary>
        /// Gets or sets the location in which the article can be mounted.
        /// </summary>
        /// <value>The location.</value>
        public string MountingLocation { get; set; }
        
        /// <summary>
        /// Gets or sets the type of the article mounting.
        /// </summary>
        /// <value>The type of the article mounting.</value>
        public string MountingType { get; set; }
        
        /// <summary>
        /// Gets or sets the article colour.
        /// </summary>
        /// <value>The colour.</value>
        public string Colour { get; set; }
        
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }
        
        /// <summary>
        /// Gets or sets the article number.
        /// </summary>
        /// <value>The article number.</value>
        public string ArticleNumber { get; set; }
        
        /// <summary>
        /// Gets or sets the type of the lamp.
        /// </summary>
        /// <value>The type of the lamp.</value>
        public string LampType { get; set; }
        
        /// <summary>
        /// Gets or sets the article light distribution.
        /// </summary>
        /// <value>The light distribution.</value>
        public string LightDistribution { get; set; }

        /// <summary>
        /// Gets or sets the lamp power.
        /// </summary>
        /// <value>
        /// The lamp power.
        /// </value>
        public string LampPower { get; set; }

        /// <summary>
        /// Gets or sets the luminous flux.
        /// </summary>
        /// <value>
        /// The luminous flux.
        /// </value>
        public string LuminousFlux { get; set; }

        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        public Vector3 Size { get; set; }

        /// <summary>
        /// Gets or sets the LDC file Id.
        /// </summary>
        /// <value>
        /// The LDC file identifier.
        /// </value>
        public int LdcFileId { get; set; }
    }
}
