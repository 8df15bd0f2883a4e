namespace EvreZa
{
    using System.Windows.Media;

    /// <summary>
    /// Represents an article item.
    /// </summary>
    public class ArticleItem
    {
        /// <summary>
        /// Gets or sets the beam angle.
        /// </summary>
        /// <value>The beam angle.</value>
        public string BeamAngle { get; set; }

        /// <summary>
        /// Gets or sets the power.
        /// </summary>
        /// <value>The power.</value>
        public double Power { get; set; }

        /// <summary>
        /// Gets or sets the luminous flux.
        /// </summary>
        /// <value>The luminous flux.</value>
        public double LuminousFlux { get; set; }

        /// <summary>
        /// Gets or sets the article node identifier.
        /// </summary>
        /// <value>The article node identifier.</value>
        public int ArticleNodeId { get; set; }

        /// <summary>
        /// Gets or sets the article number.
        /// </summary>
        /// <value>The article number.</value>
        public string ArticleNumber { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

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
        /// Gets or sets the catalogue in which the article belongs to.
        /// </summary>
        /// <value>The catalogue.</value>
        public int Catalogue { get; set; }

        /// <summary>
        /// Gets or sets the typology index.
        /// </summary>
        /// <value>The typology index.</value>
        public int TypologyIndex { get; set; }

        /// <summary>
        /// Gets or sets the family which the article belongs to.
        /// </summary>
        /// <value>The family.</value>
        public int Family { get; set; }

        /// <summary>
        /// Gets or sets the subfamily which the article belongs to.
        /// </summary>
        /// <value>The subfamily.</value>
        public int SubFamily { get; set; }

        /// <summary>
        /// Gets or sets the location in which the article can be mounted.
        /// </summary>
        /// <value>The location.</value>
        public int MountingLocation { get; set; }

        /// <summary>
        /// Gets or sets the type of the article mounting.
        /// </summary>
        /// <value>The type of the article mounting.</value>
        public int MountingType { get; set; }

        /// <summary>
        /// Gets or sets the article light distribution.
        /// </summary>
        /// <value>The light distribution.</value>
        public int LightDistribution { get; set; }

        /// <summary>
        /// Gets or sets the type of the lamp.
        /// </summary>
        /// <value>The type of the lamp.</value>
        public int LampType { get; set; }

        /// <summary>
        /// Gets or sets the type of the lamp.
        /// </summary>
        /// <value>The type of the lamp.</value>
        public string LampTypeText { get; set; }

        /// <summary>
        /// Gets or sets the article colour.
        /// </summary>
        /// <value>The colour.</value>
        public int Colour { get; set; }

        /// <summary>
        /// Gets or sets the description identifier.
        /// </summary>
        /// <value>The description identifier.</value>
        public int DescriptionId { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the additional picture information.
        /// </summary>
        /// <value>The picture information.</value>
        public AdditionalPictureInfo PictureInfo { get; set; }

        /// <summary>
        /// Gets or sets the dimension.
        /// </summary>
        /// <value>The dimension.</value>
        public Vector3 Dimension { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArticleItem"/> class.
        /// </summary>
        public ArticleItem()
        {
            // Every article starts with a dimension object, so the dimension parser can set X, Y
            // and Z straight away without creating one first.
            this.Dimension = new Vector3();
            // The picture info is created here because the name and picture handlers write its
            // Name, AlternativeText and ParentId without a null check.
            this.PictureInfo = new AdditionalPictureInfo();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArticleItem"/> class.
        /// </summary>
        /// <param name="articleItem">The article item.</param>
        public ArticleItem(ArticleItem articleItem)
        {
            // This is a shallow copy. Values and strings are copied, but Picture, PictureInfo and
            // Dimension are shared with the source.
            this.BeamAngle = articleItem.BeamAngle;
            this.Power = articleItem.Power;
            this.LuminousFlux = articleItem.LuminousFlux;
            this.ArticleNodeId = articleItem.ArticleNodeId;
            this.ArticleNumber = articleItem.ArticleNumber;
            this.Name = articleItem.Name;
            this.PictureId = articleItem.PictureId;
            this.Picture = articleItem.Picture;
            this.Catalogue = articleItem.Catalogue;
            this.TypologyIndex = articleItem.TypologyIndex;
            this.Family = articleItem.Family;
            this.SubFamily = articleItem.SubFamily;
            this.MountingLocation = articleItem.MountingLocation;
            this.MountingType = articleItem.MountingType;
            this.LightDistribution = articleItem.LightDistribution;
            this.LampType = articleItem.LampType;
            this.LampTypeText = articleItem.LampTypeText;
            this.Colour = articleItem.Colour;
            this.DescriptionId = articleItem.DescriptionId;
            this.Description = articleItem.Description;
            // The copy and its source point to the same picture info, so changing one changes the
            // other. Create a new instance if the copy must change on its own.
            this.PictureInfo = articleItem.PictureInfo;
            // The copy and its source share one Vector3, so setting X, Y or Z on either one
            // changes both.
            this.Dimension = articleItem.Dimension;
        }
    }
}
