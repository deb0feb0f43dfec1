/*
 * Holds one grid row of a call record as plain strings, with no validation or logic beyond storing
 * values. Each private field has a matching virtual get/set property, and those properties are the
 * only path to the fields. An object is filled in one of two ways: the empty constructor followed
 * by property assignments (the pattern ProductRepository.FillProducts uses with an object
 * initializer), or the long positional constructor that sets 35 of the 37 properties. Because
 * every member is a string, numeric or flag-like column values arrive already formatted as text,
 * and CallRating may hold display markup rather than a number.
 */
namespace Demos.jQueryAJAX.Core
{
    public class Product
    {
        #region Private Fields

        /// <summary>
        /// Backing storage for the properties below; every field starts as null, so any property
        /// never assigned reads back as null rather than an empty string.
        /// </summary>
        private string _idx;
        private string _UserNameIDX;
        private string _CallIDIDX;
        private string _GroupNameIDX;
        private string _ExtIDX;
        private string _ExtNameIDX;
        private string _CallTimeIDX;
        private string _CallDurationIDX;
        private string _CallerIDX;
        private string _CalledIDX;
        private string _CallTagIDX;
        private string _BookmarksIDX;
        private string _RetainValueIDX;
        private string _CallCommentIDX;
        private string _ROD_CustNameIDX;
        private string _ROD_CustNumIDX;
        private string _ROD_CustInfo2IDX;
        private string _ROD_CustInfo3IDX;
        private string _ROD_CustInfo4IDX;
        private string _ANI_NAMEIDX;
        private string _ANI_PHIDX;
        private string _ANI_DETAILSIDX;
        private string _StartDayIDX;
        private string _StartTimeIDX;
        private string _RecorderIPIDX;
        private string _InHDDIDX;
        private string _CallIndexIDX;
        private string _BackupIDIDX;
        private string _AudioFileNameIDX;
        private string _VideoFileNameIDX;
        private string _PlayServerPortIDX;
        private string _CallStatusFlagIDX;
        private string _LODFlagIDX;
        private string _BookMarkFlagIDX;
        private string _EvalStatusIDX;
        /// <summary>
        /// When filled by FillProducts, this holds an HTML img tag chosen from the numeric rating,
        /// not the number itself, so code that reads it should expect markup.
        /// </summary>
        private string _CallRating;
        private string _DirectionIDX;
        #endregion

        #region Constructors

        /// <summary>
        /// Leaves every field null; callers are expected to assign the properties they need
        /// afterwards, for example through an object initializer.
        /// </summary>
        public Product()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// All properties are virtual pass-throughs to their field, so a subclass can override any
        /// of them, and null or empty values are accepted without checks.
        /// </summary>
        public virtual string CallIDIDX
        {
            get { return _CallIDIDX; }
            set { _CallIDIDX = value; }
        }

        public virtual string GroupNameIDX
        {
            get { return _GroupNameIDX; }
            set { _GroupNameIDX = value; }
        }

        public virtual string ExtIDX
        {
            get { return _ExtIDX; }
            set { _ExtIDX = value; }
        }

        public virtual string ExtNameIDX
        {
            get { return _ExtNameIDX; }
            set { _ExtNameIDX = value; }
        }

        public virtual string CallTimeIDX
        {
            get { return _CallTimeIDX; }
            set { _CallTimeIDX = value; }
        }

        public virtual string CallDurationIDX
        {
            get { return _CallDurationIDX; }
            set { _CallDurationIDX = value; }
        }

        public virtual string CallerIDX
        {
            get { return _CallerIDX; }
            set { _CallerIDX = value; }
        }

        public virtual string CalledIDX
        {
            get { return _CalledIDX; }
            set { _CalledIDX = value; }
        }

        public virtual string CallTagIDX
        {
            get { return _CallTagIDX; }
            set { _CallTagIDX = value; }
        }

        public virtual string BookmarksIDX
        {
            get { return _BookmarksIDX; }
            set { _BookmarksIDX = value; }
        }

        public virtual string RetainValueIDX
        {
            get { return _RetainValueIDX; }
            set { _RetainValueIDX = value; }
        }

        public virtual string CallCommentIDX
        {
            get { return _CallCommentIDX; }
            set { _CallCommentIDX = value; }
        }

        public virtual string ROD_CustNameIDX
        {
            get { return _ROD_CustNameIDX; }
            set { _ROD_CustNameIDX = value; }
        }

        public virtual string ROD_CustNumIDX
        {
            get { return _ROD_CustNumIDX; }
            set { _ROD_CustNumIDX = value; }
        }

        public virtual string ROD_CustInfo2IDX
        {
            get { return _ROD_CustInfo2IDX; }
            set { _ROD_CustInfo2IDX = value; }
        }

        public virtual string ROD_CustInfo3IDX
        {
            get { return _ROD_CustInfo3IDX; }
            set { _ROD_CustInfo3IDX = value; }
        }

        public virtual string ROD_CustInfo4IDX
        {
            get { return _ROD_CustInfo4IDX; }
            set { _ROD_CustInfo4IDX = value; }
        }

        public virtual string ANI_NAMEIDX
        {
            get { return _ANI_NAMEIDX; }
            set { _ANI_NAMEIDX = value; }
        }

        public virtual string ANI_PHIDX
        {
            get { return _ANI_PHIDX; }
            set { _ANI_PHIDX = value; }
        }

        public virtual string ANI_DETAILSIDX
        {
            get { return _ANI_DETAILSIDX; }
            set { _ANI_DETAILSIDX = value; }
        }

        public virtual string StartDayIDX
        {
            get { return _StartDayIDX; }
            set { _StartDayIDX = value; }
        }

        public virtual string StartTimeIDX
        {
            get { return _StartTimeIDX; }
            set { _StartTimeIDX = value; }
        }

        public virtual string RecorderIPIDX
        {
            get { return _RecorderIPIDX; }
            set { _RecorderIPIDX = value; }
        }

        public virtual string InHDDIDX
        {
            get { return _InHDDIDX; }
            set { _InHDDIDX = value; }
        }

        public virtual string CallIndexIDX
        {
            get { return _CallIndexIDX; }
            set { _CallIndexIDX = value; }
        }

        public virtual string BackupIDIDX
        {
            get { return _BackupIDIDX; }
            set { _BackupIDIDX = value; }
        }

        public virtual string AudioFileNameIDX
        {
            get { return _AudioFileNameIDX; }
            set { _AudioFileNameIDX = value; }
        }

        public virtual string VideoFileNameIDX
        {
            get { return _VideoFileNameIDX; }
            set { _VideoFileNameIDX = value; }
        }

        /// <summary>
        /// Named in lower case unlike the rest; FillProducts fills it from the "idx" column, and
        /// the positional constructor takes it as its first argument.
        /// </summary>
        public virtual string idx
        {
            get { return _idx; }
            set { _idx = value; }
        }

        public virtual string UserNameIDX
        {
            get { return _UserNameIDX; }
            set { _UserNameIDX = value; }
        }

        public virtual string PlayServerPortIDX
        {
            get { return _PlayServerPortIDX; }
            set { _PlayServerPortIDX = value; }
        }

        public virtual string CallStatusFlagIDX
        {
            get { return _CallStatusFlagIDX; }
            set { _CallStatusFlagIDX = value; }
        }

        public virtual string LODFlagIDX
        {
            get { return _LODFlagIDX; }
            set { _LODFlagIDX = value; }
        }

        public virtual string BookMarkFlagIDX
        {
            get { return _BookMarkFlagIDX; }
            set { _BookMarkFlagIDX = value; }
        }

        public virtual string EvalStatusIDX
        {
            get { return _EvalStatusIDX; }
            set { _EvalStatusIDX = value; }
        }

        /// <summary>
        /// Lacks the IDX suffix that the other properties carry, so a search for that suffix will
        /// miss it; FillProducts stores an image tag here for ratings 0 to 5 and leaves it null for
        /// any other number.
        /// </summary>
        public virtual string CallRating
        {
            get { return _CallRating; }
            set { _CallRating = value; }
        }

        public virtual string DirectionIDX
        {
            get { return _DirectionIDX; }
            set { _DirectionIDX = value; }
        }
        #endregion

        /// <summary>
        /// Parameters follow a different order from the property declarations, and all are strings,
        /// so a swapped positional argument compiles silently; named arguments avoid that.
        /// ROD_CustInfo3IDX and ROD_CustInfo4IDX have no parameter here and remain null after this
        /// constructor runs.
        /// </summary>
        public Product(string idx, string UserNameIDX, string BookmarksIDX, string CallCommentIDX, string CallDurationIDX, string CallerIDX,
                       string CalledIDX, string CallIDIDX, string CallTagIDX, string CallTimeIDX, string ExtIDX, string ExtNameIDX, string GroupNameIDX,
                       string RetainValueIDX, string ROD_CustInfo2IDX, string ROD_CustNameIDX, string ROD_CustNumIDX, string ANI_NAMEIDX,
                       string ANI_PHIDX, string ANI_DETAILSIDX, string StartDayIDX, string StartTimeIDX, string RecorderIPIDX, string InHDDIDX,
                       string CallIndexIDX, string BackupIDIDX, string AudioFileNameIDX, string VideoFileNameIDX, string PlayServerPortIDX,
                       string CallStatusFlagIDX, string LODFlagIDX, string BookMarkFlagIDX, string CallRating, string DirectionIDX, string EvalStatusIDX
                       )
        {
            // Assignments go through the virtual property setters rather than the fields, so an
            // overriding setter in a subclass also runs during construction.
            this.idx = idx;
            this.UserNameIDX = UserNameIDX;
            this.BookmarksIDX = BookmarksIDX;
            this.CallCommentIDX = CallCommentIDX;
            this.CallDurationIDX = CallDurationIDX;
            this.CallerIDX = CallerIDX;
            this.CalledIDX = CalledIDX;
            this.CallIDIDX = CallIDIDX;
            this.CallTagIDX = CallTagIDX;
            this.CallTimeIDX = CallTimeIDX;
            this.ExtIDX = ExtIDX;
            this.ExtNameIDX = ExtNameIDX;
            this.GroupNameIDX = GroupNameIDX;
            this.RetainValueIDX = RetainValueIDX;
            // ROD_CustInfo2IDX is the only ROD_CustInfo value this constructor sets.
            this.ROD_CustInfo2IDX = ROD_CustInfo2IDX;
            this.ROD_CustNameIDX = ROD_CustNameIDX;
            this.ROD_CustNumIDX = ROD_CustNumIDX;
            this.ANI_NAMEIDX = ANI_NAMEIDX;
            this.ANI_PHIDX = ANI_PHIDX;
            this.ANI_DETAILSIDX = ANI_DETAILSIDX;
            this.StartDayIDX = StartDayIDX;
            this.StartTimeIDX = StartTimeIDX;
            this.RecorderIPIDX = RecorderIPIDX;
            this.InHDDIDX = InHDDIDX;
            this.CallIndexIDX = CallIndexIDX;
            this.BackupIDIDX = BackupIDIDX;
            this.AudioFileNameIDX = AudioFileNameIDX;
            this.VideoFileNameIDX = VideoFileNameIDX;
            this.PlayServerPortIDX = PlayServerPortIDX;
            this.CallStatusFlagIDX = CallStatusFlagIDX;
            this.LODFlagIDX = LODFlagIDX;
            this.BookMarkFlagIDX = BookMarkFlagIDX;
            // CallRating is stored as passed; no conversion to an image tag happens here, unlike
            // in FillProducts.
            this.CallRating = CallRating;
            this.DirectionIDX = DirectionIDX;
            this.EvalStatusIDX = EvalStatusIDX;
        }
    }
}
