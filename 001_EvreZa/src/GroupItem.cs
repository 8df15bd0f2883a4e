namespace EvreZa
{
    /// <summary>
    /// Represents a group item.
    /// </summary>
    public class GroupItem
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public int Id { get; set; }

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
        public byte[] Picture { get; set; }

        /// <summary>
        /// Gets or sets the additional picture information.
        /// </summary>
        /// <value>The picture information.</value>
        public AdditionalPictureInfo PictureInfo { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupItem"/> class.
        /// </summary>
        public GroupItem()
        {
            // The picture info is created here because GetGroupsUsingSearchTable writes its fields
            // straight away.
            this.PictureInfo = new AdditionalPictureInfo();
        }
    }
}
