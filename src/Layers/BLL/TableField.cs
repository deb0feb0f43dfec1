namespace PelviNix.Layers.BLL
{
    /// <summary>
    /// Holds the layout values of one field: visibility, caption, width, height, alignment, key and
    /// DisplayNum. All are plain settable properties with no range or null checks.
    /// </summary>
    public class TableField
    {

        #region Attributes

        /// <summary>
        /// Gets or sets a value indicating whether this instance is show.
        /// </summary>
        /// <value><c>true</c> if this instance is show; otherwise, <c>false</c>.</value>
        public bool IsShow { get; set; }

        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        /// <value>The caption.</value>
        public string Caption { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>The width.</value>
        public int Width { get; set; }
        /// <summary>
        /// The parameterless constructor leaves Width and Height at 0 and the strings null.
        /// </summary>
        public int Height { get; set; }


        /// <summary>
        /// Gets or sets the align.
        /// </summary>
        /// <value>The align.</value>
        public string Align { get; set; }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the display num.
        /// </summary>
        /// <value>The display num.</value>
        public int DisplayNum { get; set; }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="TableField"/> class.
        /// </summary>
        public TableField()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TableField"/> class.
        /// </summary>
        /// <param name="isShow">if set to <c>true</c> [is show].</param>
        /// <param name="caption">The caption.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="align">The align.</param>
        /// <param name="key">The key.</param>
        /// <param name="displayNum">The display num.</param>
        public TableField(bool isShow, string caption, int width, int height, string align, string key, int displayNum)
        {
            IsShow = isShow;
            Caption = caption;
            Width = width;
            Align = align;
            Key = key;
            DisplayNum = displayNum;
            // Height is assigned last, unlike the parameter order. The order has no effect because
            // the setters have no side effects.
            Height = height;
        }



    }

    /// <summary>
    /// Only a key and caption pair; both stay null until they are set.
    /// </summary>
    public class TableFieldStatic
    {

        #region Attributes

        public string Key { get; set; }

        public string Caption { get; set; }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="TableFieldStatic"/> class.
        /// </summary>
        public TableFieldStatic()
        {
        }


    }



}
