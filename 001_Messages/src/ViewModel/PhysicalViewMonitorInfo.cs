/*
 * Holds the bindable state of one monitor in a physical wall view. This covers its identifiers,
 * its border rectangles and bezel thickness in DPI units, its rotation, its bitmap, and its
 * selection flags. Setting either the outside border rectangle or the rotation recomputes the
 * owned snap element's rectangle, swapping width and height for quarter turns. After either setter
 * runs, the snap rectangle matches the latest pair of values, whichever was set first. Border
 * selection uses two separate groups of flags: which of two picks this monitor is, and which
 * single side is selected.
 */
using RaldaZa.Common;
using System.Linq;
using System.Windows;
using ServiceStack;
using System.Windows.Media.Imaging;
using QH2GOLogger;
using SelraVio;
using RaldaZa.Messages;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;

namespace RaldaZa.ViewModel
{
    /// <summary>
    /// Change notification comes from NotifyBase through SetField, which every property setter here
    /// calls.
    /// </summary>
    public class PhysicalViewMonitorInfo : NotifyBase
    {
        #region Properties

        private string designName;
        public string DesignName
        {
            get
            {
                return this.designName;
            }
            set
            {
                this.SetField(ref this.designName, value);
            }
        }

        private string backgroundMediaName;
        public string BackgroundMediaName
        {
            get
            {
                return this.backgroundMediaName;
            }
            set
            {
                this.SetField(ref this.backgroundMediaName, value);
            }
        }

        private string deviceId;
        public string DeviceId
        {
            get
            {
                return this.deviceId;
            }
            set
            {
                this.SetField(ref this.deviceId, value);
            }
        }

        private string deviceName;
        public string DeviceName
        {
            get
            {
                return this.deviceName;
            }
            set
            {
                this.SetField(ref this.deviceName, value);
            }
        }

        private int deviceConfigId;
        public int DeviceConfigId
        {
            get
            {
                return this.deviceConfigId;
            }
            set
            {
                this.SetField(ref this.deviceConfigId, value);
            }
        }

        private int outputId;
        public int OutputId
        {
            get
            {
                return this.outputId;
            }
            set
            {
                this.SetField(ref this.outputId, value);
            }
        }

        private int zIndex;
        public int ZIndex
        {
            get
            {
                return this.zIndex;
            }
            set
            {
                this.SetField(ref this.zIndex, value);
            }
        }

        private bool enabled;
        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
            set
            {
                this.SetField(ref this.enabled, value);
            }
        }

        private string monitorConfigId;
        public string MonitorConfigId
        {
            get
            {
                return this.monitorConfigId;
            }
            set
            {
                this.SetField(ref this.monitorConfigId, value);
            }
        }

        private string monitorModelId;
        public string MonitorModelId
        {
            get
            {
                return this.monitorModelId;
            }
            set
            {
                this.SetField(ref this.monitorModelId, value);
            }
        }

        /// <summary>
        /// Source for the snap rectangle; the inside rectangle and bezel thickness below are stored
        /// independently and are not checked against it.
        /// </summary>
        private SimpleRectangle monitorOutsideBorderRectInDpi;
        public SimpleRectangle MonitorOutsideBorderRectInDpi
        {
            get
            {
                return monitorOutsideBorderRectInDpi;
            }
            set
            {
                this.SetField(ref this.monitorOutsideBorderRectInDpi, value);
                // Uses the incoming value with the current rotation; for example, setting a 1920
                // by 1080 rectangle while MonitorRotation is 90 gives a snap rectangle 1080 wide
                // and 1920 high.
                SnapElementInfo.RectangleInDpi = ConvertOutsideBorderRectInDpiToSnapElementRectInDpi(value, MonitorRotation);
            }
        }

        private SimpleRectangle monitorInsideBorderRectInDpi;
        public SimpleRectangle MonitorInsideBorderRectInDpi
        {
            get
            {
                return monitorInsideBorderRectInDpi;
            }
            set
            {
                this.SetField(ref this.monitorInsideBorderRectInDpi, value);
            }
        }

        private Thickness monitorBezelThicknessInDpi;
        public Thickness MonitorBezelThicknessInDpi
        {
            get
            {
                return monitorBezelThicknessInDpi;
            }
            set
            {
                this.SetField(ref this.monitorBezelThicknessInDpi, value);
            }
        }

        private bool isDeviceSelected;
        public bool IsDeviceSelected
        {
            get
            {
                return isDeviceSelected;
            }
            set
            {
                this.SetField(ref this.isDeviceSelected, value);
            }
        }

        /// <summary>
        /// Only exactly 90 and 270 swap the snap rectangle's dimensions, so 0, 180, or values such
        /// as -90 or 450 leave them unchanged.
        /// </summary>
        private int monitorRotation;
        public int MonitorRotation
        {
            get
            {
                return monitorRotation;
            }
            set
            {
                this.SetField(ref this.monitorRotation, value);
                // Reads the stored outside rectangle, so setting the rotation before any rectangle
                // gives a default-constructed snap rectangle until the rectangle setter runs.
                SnapElementInfo.RectangleInDpi = ConvertOutsideBorderRectInDpiToSnapElementRectInDpi(MonitorOutsideBorderRectInDpi, value);
            }
        }

        private bool monitorOutputUnlinked;
        public bool MonitorOutputUnlinked
        {
            get
            {
                return monitorOutputUnlinked;
            }
            set
            {
                this.SetField(ref this.monitorOutputUnlinked, value);
            }
        }

        /// <summary>
        /// Created eagerly because both the rectangle and rotation setters write into it; without
        /// this initializer the first of those assignments would throw a NullReferenceException.
        /// </summary>
        private SnapElementInfo snapElementInfo = new SnapElementInfo();
        public SnapElementInfo SnapElementInfo
        {
            get
            {
                return snapElementInfo;
            }
            // The shown class never replaces this instance and only writes its RectangleInDpi, so
            // bindings to SnapElementInfo keep seeing the same object.
            private set
            {
                this.SetField(ref this.snapElementInfo, value);
            }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                this.SetField(ref this.isSelected, value);
            }
        }

        /// <summary>
        /// The first and second selection flags form one group, and the helper methods below set at
        /// most one of the pair to true; the four side flags form a separate group.
        /// </summary>
        private bool isFirstBorderSelection;
        public bool IsFirstBorderSelection
        {
            get
            {
                return isFirstBorderSelection;
            }
            set
            {
                this.SetField(ref this.isFirstBorderSelection, value);
            }
        }

        private bool isSecondBorderSelection;
        public bool IsSecondBorderSelection
        {
            get
            {
                return isSecondBorderSelection;
            }
            set
            {
                this.SetField(ref isSecondBorderSelection, value);
            }
        }

        /// <summary>
        /// The side-selection helpers keep exactly one of the four side flags true; assigning these
        /// properties directly bypasses that rule.
        /// </summary>
        private bool isLeftBorderSelected;
        public bool IsLeftBorderSelected
        {
            get
            {
                return isLeftBorderSelected;
            }
            set
            {
                this.SetField(ref this.isLeftBorderSelected, value);
            }
        }

        private bool isTopBorderSelected;
        public bool IsTopBorderSelected
        {
            get
            {
                return isTopBorderSelected;
            }
            set
            {
                this.SetField(ref this.isTopBorderSelected, value);
            }
        }

        private bool isRightBorderSelected;
        public bool IsRightBorderSelected
        {
            get
            {
                return isRightBorderSelected;
            }
            set
            {
                this.SetField(ref this.isRightBorderSelected, value);
            }
        }

        private bool isBottomBorderSelected;
        public bool IsBottomBorderSelected
        {
            get
            {
                return isBottomBorderSelected;
            }
            set
            {
                this.SetField(ref this.isBottomBorderSelected, value);
            }
        }

        // monitor bitmap
        private WriteableBitmap bitmap;
        public WriteableBitmap Bitmap
        {
            get
            {
                return bitmap;
            }
            set
            {
                this.SetField(ref this.bitmap, value);
            }
        }


        #endregion

        /// <summary>
        /// Leaves every field at its default except the snap element, so identifiers are null or
        /// zero and all selection flags are false until a caller assigns them.
        /// </summary>
        public PhysicalViewMonitorInfo()
        {
        }

        /// <summary>
        /// Clears both selection groups at once; the other helpers change only their own group, so
        /// calling this first gives a fully cleared state.
        /// </summary>
        public void ResetMonitorInfoBorderSelection()
        {
            IsLeftBorderSelected = false;
            IsTopBorderSelected = false;
            IsRightBorderSelected = false;
            IsBottomBorderSelected = false;
            IsFirstBorderSelection = false;
            IsSecondBorderSelection = false;
        }
        /// <summary>
        /// Touches only the first and second pair; any side flag already set stays as it was.
        /// </summary>
        public void SetMonitorInfoAsFirstBorderSelection()
        {
            IsFirstBorderSelection = true;
            IsSecondBorderSelection = false;
        }

        /// <summary>
        /// Mirrors the previous method, marking this monitor as the second pick and clearing the
        /// first.
        /// </summary>
        public void SetMonitorInfoAsSecondBorderSelection()
        {
            IsFirstBorderSelection = false;
            IsSecondBorderSelection = true;
        }

        /// <summary>
        /// After this method or any of the three that follow, exactly one side flag is true; the
        /// first and second flags are not touched.
        /// </summary>
        public void SetMonitorInfoAsLeftBorderSelection()
        {
            IsLeftBorderSelected = true;
            IsTopBorderSelected = false;
            IsRightBorderSelected = false;
            IsBottomBorderSelected = false;
        }

        public void SetMonitorInfoAsTopBorderSelection()
        {
            IsLeftBorderSelected = false;
            IsTopBorderSelected = true;
            IsRightBorderSelected = false;
            IsBottomBorderSelected = false;

        }

        public void SetMonitorInfoAsRightBorderSelection()
        {
            IsLeftBorderSelected = false;
            IsTopBorderSelected = false;
            IsRightBorderSelected = true;
            IsBottomBorderSelected = false;
        }

        public void SetMonitorInfoAsBottomBorderSelection()
        {
            IsLeftBorderSelected = false;
            IsTopBorderSelected = false;
            IsRightBorderSelected = false;
            IsBottomBorderSelected = true;
        }

        /// <summary>
        /// Takes the monitor OutsideBorderRectInDpi and converts it to a
        /// SimpleRectangle that the snap system will use to check "snap edges" against
        /// for each monitor info rectangle. This is owned and set from this class only. 
        /// </summary>
        /// <param name="monitorOutsideBorderRectInDpi"></param>
        /// <param name="monitorRotation"></param>
        /// <returns></returns>
        private SimpleRectangle ConvertOutsideBorderRectInDpiToSnapElementRectInDpi(SimpleRectangle monitorOutsideBorderRectInDpi, int monitorRotation)
        {
            // Default result when the outside rectangle is null, so the setters always assign a
            // non-null rectangle.
            SimpleRectangle snapElementInfoRectangleInDpi = new SimpleRectangle();
            if (monitorOutsideBorderRectInDpi != null)
            {
                // A new rectangle built from the outside one, so changing Width and Height below
                // leaves the monitor's own outside rectangle as stored.
                snapElementInfoRectangleInDpi = new SimpleRectangle(monitorOutsideBorderRectInDpi);
                // Quarter turns swap the footprint: a 1920 by 1080 outside rectangle at 270
                // degrees becomes 1080 by 1920 for snapping, while 0 and 180 keep the original
                // size.
                if (monitorRotation == 90 || monitorRotation == 270)
                {
                    snapElementInfoRectangleInDpi.Width = monitorOutsideBorderRectInDpi.Height;
                    snapElementInfoRectangleInDpi.Height = monitorOutsideBorderRectInDpi.Width;

                }

            }
            // Handed back to the calling setter, which assigns it to
            // SnapElementInfo.RectangleInDpi.
            return snapElementInfoRectangleInDpi;
        }
    }
}
