using Microsoft.Win32;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace EasyTime.UI.Controls
{
    /// <summary>
    /// A header panel with additional properties such as uniform title text and gradiented background 
    /// having an image filled on its left hand pane.
    /// </summary>
    public sealed class ThemedHeaderPanel : Panel
    {
        #region Attributes
        private const int HEIGHT_LARGE = 27;                    //Fixed height for the header that has a total label height of 30px
        private const int HEIGHT_SMALL = 19;                    //Fixed height for the header that has a total label height of 24px

        private Bitmap _image;                                  //Image to be displayed on the far left side
        private string _captionText;                            //Label text
        private Font _captionFont;                              //Font for the label
        private Color _captionForeColor;                        //Foreground color of the label
        private PictureBox _pictBox;                            //Image control to hold the image
        private ThemedHeaderPanelAreaStyle _areaStyle;          //Area style with pre-defined behaviors and appearance
        private Color _topBorderColor;                          //Border at the top of the control
        private Color _bottomBorderColor;                       //Border at the bottom of the control
        private Color _endColor;                                //End color blend of gradient filling
        private Color _startColor;                              //Start color blend for gradient fill
        private readonly OperatingSystem _osVersion;            //Contains information about the version of the Operating System
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the color of the bottom border of the control
        /// </summary>
        [System.ComponentModel.Category("Appearance")]
        public Color BottomBorderColor
        {
            get { return _bottomBorderColor; }
            set
            {
                //Set the color and get the panel to redraw the border
                _bottomBorderColor = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the color of the top border of the control
        /// </summary>
        [System.ComponentModel.Category("Appearance")]
        public Color TopBorderColor
        {
            get { return _topBorderColor; }
            set
            {
                //Set the color and get the panel to redraw the border
                _topBorderColor = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the area style of the header
        /// </summary>
        [System.ComponentModel.Category("Appearance")]
        public ThemedHeaderPanelAreaStyle AreaStyle
        {
            get { return _areaStyle; }
            set
            {
                //Set the header panel size and appearance enumeration
                _areaStyle = value;
                //Size the panel -sets colors, gradients, and heights
                this.SetHeaderStyle();
                //Redraw the header and set the label colors
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the foreground color of the label
        /// </summary>
        [System.ComponentModel.Category("Appearance")]
        public Color CaptionForeColor
        {
            get { return _captionForeColor; }
            set
            {
                //Set the label color and invalidate the header to draw the label (true opacity)
                _captionForeColor = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the caption display font
        /// </summary>
        [System.ComponentModel.Category("Appearance")]
        public Font CaptionFont
        {
            get { return _captionFont; }
            set
            {
                //Set the label display font and invalidate the header to redraw
                _captionFont = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the caption to be displayed on the header
        /// </summary>
        [System.ComponentModel.Category("Appearance"), System.ComponentModel.DefaultValue("Caption")]
        public string CaptionText
        {
            get { return _captionText; }
            set
            {
                //Set the label text to be displayed and force a repaint
                _captionText = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the image to be displayed in the image box of the header
        /// </summary>
        [System.ComponentModel.Category("Appearance")]
        public Bitmap Image
        {
            get { return _image; }
            set
            {
                //Set the image and assign it to the image box
                _image = value;
                _pictBox.Image = _image;
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ThemedHeaderPanel class
        /// </summary>
        public ThemedHeaderPanel()
        {
            //Instantiate and place the image box on the header
            _pictBox = new PictureBox();
            // The image box is 24x24 here, but OnPaint resizes it to the current header height (27
            // or 19) on every paint.
            _pictBox.Location = new Point(2, 0);
            _pictBox.Size = new Size(24, 24);
            _pictBox.BackColor = Color.Transparent;
            _pictBox.SizeMode = PictureBoxSizeMode.CenterImage;
            this.Controls.Add(_pictBox);

            //Reset defaults
            this.SetHeaderStyle();
            // This overrides the "Caption" DefaultValue declared on CaptionText, so the designer
            // always treats the text as changed and serializes it.
            _captionText = "[Caption]";

            //Get the operating system for defining colors
            _osVersion = System.Environment.OSVersion;

            //Get notified when the user changes the display settings
            Microsoft.Win32.SystemEvents.UserPreferenceChanged += new UserPreferenceChangedEventHandler(SystemEvents_UserPreferenceChanged);
        }

        #endregion

        #region Events

        /// <summary>
        /// When the user changes the display style, redraw the header to reset colors
        /// </summary>
        /// <param name="sender">Object that raised the event</param>
        /// <param name="e">UserPreferenceChangedEventArgs</param>
        private void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            //Set the header to force re-colorization
            this.SetHeaderStyle();
        }

        #endregion

        #region Methods
        /// <summary>
        /// Sets the header to the defaults and some attributes based on Area State property
        /// </summary>
        private void SetHeaderStyle()
        {
            //Get the menu font for the system so as to modify it when need be
            Font menuFont = SystemFonts.MenuFont;

            //Set the label display font and foreground colors
            if (_areaStyle == ThemedHeaderPanelAreaStyle.Large)
            {
                //Fixed height for the header that has a total label height of 30px
                _captionFont = new Font("Arial", menuFont.SizeInPoints + 3.75F, FontStyle.Bold);
                _captionForeColor = Color.White;
            }
            else
            {
                //Fixed height for the header that has a total label height of 24px
                _captionFont = menuFont;
                _captionForeColor = Color.Black;
            }

            //Create a label for getting the header height from
            ToolStripLabel label = new ToolStripLabel();
            // The probe label measures this.Font, not the _captionFont chosen above, so the height
            // follows the panel's own font rather than the caption font.
            label.Font = this.Font;
            label.Text = "I";

            //Set the height of the header by adding top and bottom padding
            this.Height = label.GetPreferredSize(Size.Empty).Height + 6;
        }

        /// <summary>
        /// Organize the paint event so as to display the header with proper formatting
        /// </summary>
        /// <param name="e">PaintEventArgs used for drawing on the Graphics surface</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            //Initialize the color tables reference
            ProfessionalColorTable colorTable = new ProfessionalColorTable();

            //Handle areas appearance
            switch (_areaStyle)
            {
                case ThemedHeaderPanelAreaStyle.Large:
                    // Setting Height inside OnPaint triggers a resize, and possibly another paint,
                    // whenever the height computed in SetHeaderStyle differs from these constants.
                    this.Height = HEIGHT_LARGE;
                    _pictBox.Height = HEIGHT_LARGE;
                    _pictBox.Width = HEIGHT_LARGE;

                    //Set the fill colors per target operating system
                    if (_osVersion.Version.Major == 5)
                    {
                        //Older os version (xp)
                        _startColor = colorTable.OverflowButtonGradientMiddle;
                        _endColor = colorTable.OverflowButtonGradientEnd;
                    }
                    else
                    {
                        //Vista
                        _startColor = Color.FromArgb(100, 150, 255);
                        _endColor = Color.FromArgb(33, 85, 156);
                    }
                    break;
                case ThemedHeaderPanelAreaStyle.Small:
                    this.Height = HEIGHT_SMALL;

                    //Asssign small header font and colors
                    _captionFont = SystemFonts.MenuFont;
                    _pictBox.Height = HEIGHT_SMALL;
                    _pictBox.Width = HEIGHT_SMALL;

                    //Set the fill colors per target operating system
                    if (_osVersion.Version.Major == 5)
                    {
                        //Older os version (xp)
                        _startColor = colorTable.MenuStripGradientEnd;
                        _endColor = colorTable.MenuStripGradientBegin;
                    }
                    else
                    {
                        //Vista
                        _startColor = Color.FromArgb(205, 207, 255);
                        _endColor = Color.FromArgb(164, 195, 247);
                    }
                    break;
                default:
                    // An unrecognised style keeps whatever gradient colors were set last. Before
                    // the first Large or Small paint, both colors are still their default value.
                    this.Height = HEIGHT_LARGE;
                    break;
            }

            //Fill in the background
            using (LinearGradientBrush background = new LinearGradientBrush(this.ClientRectangle, _startColor, _endColor, LinearGradientMode.Vertical))
            {
                e.Graphics.FillRectangle(background, this.ClientRectangle);
            }

            //Set the string alignment and drawing format
            StringFormat captionSf = new StringFormat();
            captionSf.FormatFlags = StringFormatFlags.NoWrap;  //Don't break on white space
            captionSf.Trimming = StringTrimming.EllipsisCharacter; //Ellipsis the text

            Rectangle rect;
            //Measure the caption to center it vertically
            SizeF textSize = e.Graphics.MeasureString(_captionText, _captionFont);
            // This centers the text vertically. For example, with Height 27 and a 15.2px text
            // height, (27 - 15.2) / 2 truncates to 5.
            int fromTop = (int)(this.Height - textSize.Height) / 2;
            if (_image == null)
            {
                // The width leaves 40px free at the right. If the panel is narrower than 40px, the
                // width is negative and nothing is drawn.
                rect = new Rectangle(3, fromTop, this.Width - 40, this.Height - 3);
            }
            else
            {
                // The text starts just right of the image box, whose width equals the header
                // height (27 or 19), plus a 2px gap.
                rect = new Rectangle(_pictBox.Width + 2, fromTop, this.Width - 40, this.Height - fromTop);
            }

            //Draw the caption on the header
            using (SolidBrush captionBrush = new SolidBrush(_captionForeColor))
            {
                //Draw the caption
                e.Graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                e.Graphics.DrawString(_captionText, _captionFont, captionBrush, rect, captionSf);
            }
            captionSf.Dispose();

            //Draw a border on the header if needed
            if (_topBorderColor != Color.Transparent)
            {
                //Draw a border on the top of the control
                using (Pen borderPen = new Pen(_topBorderColor))
                {
                    e.Graphics.DrawLine(borderPen, 0, 0, this.Width, 0);
                }
            }

            //Draw a border on the header if needed
            if (_bottomBorderColor != Color.Transparent)
            {
                //Draw a border on the bottom of the control
                using (Pen borderPen = new Pen(_bottomBorderColor))
                {
                    e.Graphics.DrawLine(borderPen, 0, this.Height - 1, this.Width, this.Height - 1);
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">Flag to describe 'managed' disposing</param>
        protected override void Dispose(bool disposing)
        {
            // SystemEvents holds a static reference to this handler, so it must be removed here or
            // the panel can never be collected. It is detached whether or not disposing is true.
            Microsoft.Win32.SystemEvents.UserPreferenceChanged -= new UserPreferenceChangedEventHandler(SystemEvents_UserPreferenceChanged);
            base.Dispose(disposing);
        }
        #endregion
    }
}
