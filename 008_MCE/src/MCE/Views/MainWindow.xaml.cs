/*
 * Keeps an editable model of zones and their shapes (a TestObjectController) in step with a
 * tab-per-zone WPF interface, and redraws a characteristic chart whenever a setting changes. Zones
 * and shapes are always added to the model first and then given bound controls, which are recorded
 * in the Zones, ZonesShapesHolder and Shapes maps keyed by zone id and shape id. Edits reach the
 * model through data bindings, and the handlers attached alongside those bindings call Draw. Draw
 * waits on a background task, takes a named system mutex around the ManagedClass call that turns
 * each zone's parameter strings into point lists, then draws on the UI thread. The static
 * LoadingAppLock and LoadingFileLock flags suppress drawing while the window or a file is being
 * built, and InitializeNew swaps in a fresh model and rebuilds every binding for New and Open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Documents;
using MCE.Models;
using MCE.Controllers;
using System.Threading;
using System.Threading.Tasks;
using RtmsLibWrapperMCE;

namespace MCE.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region variables
        /// <summary>
        /// Model behind every binding in the window; InitializeNew replaces this instance, so any
        /// control bound to the old MainTestObject must be rebuilt or rebound after a reset.
        /// </summary>
        private TestObjectController MainTestObjectController = new TestObjectController();
        /// <summary>
        /// The initializer gives this controller its own separate TestObjectController; the
        /// constructor replaces it with one tied to MainTestObjectController, and InitializeNew
        /// repoints its MainTestObject at each new model.
        /// </summary>
        private FileController MainFileController = new FileController(new TestObjectController());
        /// <summary>
        /// Recreated by InitializeNewChart on every reset and zoom step; the dispatcher callback in
        /// DrawWithRTMSlib checks it for null before drawing.
        /// </summary>
        private ChartController Chart;
        /// <summary>
        /// Index into CavasSize that selects the current square canvas size; it starts at 0 (230)
        /// and is advanced modulo the array length by a left double click on the canvas.
        /// </summary>
        private int CavasSizeIdx;

        /// <summary>
        /// Maps zone id to its tab; OnTabControlSelectionChanged searches it in reverse to turn the
        /// selected tab back into a zone id, and DuplicateZone uses it to find tab positions.
        /// </summary>
        private Dictionary<int, TabItem> Zones = new Dictionary<int, TabItem>();
        /// <summary>
        /// Maps zone id to the WrapPanel that holds that zone's shape group boxes; AddZoneUI adds
        /// entries only for non-mho zones, and the map is handed to ParseOpenFile when a file is
        /// loaded.
        /// </summary>
        private Dictionary<int, WrapPanel> ZonesShapesHolder = new Dictionary<int, WrapPanel>();
        /// <summary>
        /// Maps zone id to a map from shape id to the GroupBox showing that shape; AddZoneUI
        /// creates the inner map, and OnChangeShapeEvent replaces a GroupBox when the shape's type
        /// changes.
        /// </summary>
        private Dictionary<int, Dictionary<int, GroupBox>> Shapes = new Dictionary<int, Dictionary<int, GroupBox>>();

        /// <summary>
        /// Delay in milliseconds that every draw pass waits before it asks for the library mutex.
        /// </summary>
        private static int DrawDelay = 1000;
        /// <summary>
        /// Static, so it is shared by all windows; DrawThread clears it when a pass starts waiting
        /// and sets it once the locked drawing step returns.
        /// </summary>
        private static bool NoPrilelixUnlock = false;
        /// <summary>
        /// Set while OpenFromFile rebuilds the window; Draw and OnTabControlSelectionChanged skip
        /// starting a draw pass while it is true.
        /// </summary>
        private static bool LoadingFileLock = false;
        /// <summary>
        /// Set for the whole constructor so that selection events raised while the first zone tab
        /// is built do not start draw passes before the chart exists.
        /// </summary>
        private static bool LoadingAppLock = false;
        /// <summary>
        /// Three square canvas edge lengths that the double-click handler cycles through; the
        /// window is grown or shrunk by the difference between consecutive entries.
        /// </summary>
        private static int[] CavasSize = new int[] { 230, 345, 460 };
        #endregion
        #region Constructor

        public MainWindow()
        {
            // Raised before InitializeComponent so that any handler fired while the XAML and the
            // first zone are built sees the lock and does not call into the drawing task.
            LoadingAppLock = true;
            InitializeComponent();

            // Rebuilds the file controller on this window's model and gives it the AddZone and
            // AddShape delegates, so zones and shapes built while a file is read go through the
            // same methods as user clicks.
            MainFileController = new FileController(this.MainTestObjectController);
            MainFileController.AddZone = this.AddZone;
            MainFileController.AddShape = this.AddShape;


            // Not from a file, so one default non-mho zone with one default line is created; the
            // save path is cleared to an empty string.
            InitializeNew(false, true);

            // Run once here rather than inside InitializeNew, so the canvas MouseDown handler and
            // the legend tooltip are not attached again on every New or Open.
            InitializeChartHelpers();

            // Cleared before the first draw; DrawThread is called directly, which skips both the
            // lock check and the loading indicator that Draw shows.
            LoadingAppLock = false;

            // DrawThread is async void, so the constructor returns at the first await; the delayed
            // drawing step then runs on a thread-pool thread.
            DrawThread();
        }

        /// <summary>
        /// Resets the window to an empty document: is_from_file skips creating the default zone so
        /// a file parser can add its own, and is_reset_file_save_path decides whether the
        /// remembered save path is cleared.
        /// </summary>
        private void InitializeNew(bool is_from_file, bool is_reset_file_save_path)
        {
            // A brand-new model; the tabs and bindings still on screen point at the previous one,
            // which is why everything below is rebuilt.
            MainTestObjectController = new TestObjectController();
            // The file controller must read and write the same model the UI edits, so it is
            // repointed before any zone is created.
            MainFileController.MainTestObject = this.MainTestObjectController;
            if (is_reset_file_save_path)
            {
                MainFileController.FileSavePath = "";
            }

            // The maps are replaced rather than cleared, because they held controls that belonged
            // to the discarded model.
            Zones = new Dictionary<int, TabItem>();
            Shapes = new Dictionary<int, Dictionary<int, GroupBox>>();
            ZonesShapesHolder = new Dictionary<int, WrapPanel>();

            // Runs the XAML initialization again as part of the reset, before the zone tabs are
            // rebuilt.
            InitializeComponent();

            // Order matters: zones are created first (which sets ActiveZone), then the chart, then
            // the fixed controls are bound to the new MainTestObject.
            InitializeUI(is_from_file);
            InitializeNewChart();
            InitializeBinding();
        }

        private void InitializeUI(bool is_from_file)
        {
            // Removes every zone tab before any zone is added to the new model, so no tab is left
            // bound to the old model.
            ZoneTabs.Items.Clear();

            if (!is_from_file)
            {
                // An empty document always starts with one ordinary zone; AddZone also gives it a
                // default line segment.
                AddZone(false, false);
            }
        }

        /// <summary>
        /// Binds the fixed XAML controls to properties of MainTestObject; each SetBinding overload
        /// also hooks a handler so a change starts a redraw.
        /// </summary>
        private void InitializeBinding()
        {
            // On-the-fly behaviors
            FaultCat.SetBinding(Selector.SelectedIndexProperty, new Binding { Path = new PropertyPath("FaultCat"), Source = MainTestObjectController.MainTestObject });
            // GroundingFactors exposes SelectedIndex and goes through the ComboBox overload, so
            // its index is bound to GroundingFactors and a selection change calls Draw.
            SetBinding(GroundingFactors, "GroundingFactors", MainTestObjectController.MainTestObject);

            // Mag
            SetBinding(dKL_Mag, "dKL_Mag", MainTestObjectController.MainTestObject);
            // Text boxes take the TextBox overload: the model is updated when the box loses focus
            // or when Return is pressed, and each of those also starts a redraw.
            SetBinding(dKL_Angle, "dKL_Angle", MainTestObjectController.MainTestObject);
            SetBinding(dRERL, "dRERL", MainTestObjectController.MainTestObject);
            SetBinding(dXEXL, "dXEXL", MainTestObjectController.MainTestObject);

            // Z0/Z1
            SetBinding(dZ0Z1_Mag, "dZ0Z1_Mag", MainTestObjectController.MainTestObject);
            SetBinding(dZ0Z1_Angle, "dZ0Z1_Angle", MainTestObjectController.MainTestObject);

            // CB
            SetBinding(dZ0Z1_Mag, "dZ0Z1_Mag", MainTestObjectController.MainTestObject);
            SetBinding(dZ0Z1_Angle, "dZ0Z1_Angle", MainTestObjectController.MainTestObject);

            // Phase Dist
            SetBinding(dTTOLREL, "dTTOLREL", MainTestObjectController.MainTestObject);
            SetBinding(dZTOLREL, "dZTOLREL", MainTestObjectController.MainTestObject);
            SetBinding(dTTOLPLUS, "dTTOLPLUS", MainTestObjectController.MainTestObject);
            SetBinding(dTTOLMINUS, "dTTOLMINUS", MainTestObjectController.MainTestObject);
            SetBinding(dZTOLABS, "dZTOLABS", MainTestObjectController.MainTestObject);
            SetBinding(bARCRES, "bARCRES", MainTestObjectController.MainTestObject);

            // VT Config
            SetBinding(bIMPPRIM, "bIMPPRIM", MainTestObjectController.MainTestObject);
            SetBinding(bIMPCORR, "bIMPCORR", MainTestObjectController.MainTestObject);
            SetBinding(dLINELENGTH, "dLINELENGTH", MainTestObjectController.MainTestObject);
            SetBinding(dLINEANGLE, "dLINEANGLE", MainTestObjectController.MainTestObject);
            SetBinding(PTCONN, "PTCONN", MainTestObjectController.MainTestObject);
            SetBinding(CTSTARPOINT, "CTSTARPOINT", MainTestObjectController.MainTestObject);
            SetBinding(dVMAX_LL, "dVMAX_LL", MainTestObjectController.MainTestObject);
            SetBinding(dVPRIM_LL, "dVPRIM_LL", MainTestObjectController.MainTestObject);
            SetBinding(dVNOM, "dVNOM", MainTestObjectController.MainTestObject);
            SetBinding(dIMAX, "dIMAX", MainTestObjectController.MainTestObject);
            SetBinding(dIPRIM, "dIPRIM", MainTestObjectController.MainTestObject);
            SetBinding(dINOM, "dINOM", MainTestObjectController.MainTestObject);
        }


        /// <summary>
        /// Clears whatever the previous chart drew and builds a new ChartController for the current
        /// canvas size; called on every reset and every zoom step.
        /// </summary>
        private void InitializeNewChart()
        {
            ChartCanvas.Children.Clear();
            // Width and height both use CavasSize[CavasSizeIdx], so the canvas stays square; for
            // index 1 both are 345.
            ChartCanvas.Width = CavasSize[CavasSizeIdx];
            ChartCanvas.Height = CavasSize[CavasSizeIdx];
            // The canvas size is passed to the controller as well as set on the canvas, so the two
            // must stay in step when the size array changes.
            Chart = new ChartController(ChartCanvas, CavasSize[CavasSizeIdx], CavasSize[CavasSizeIdx], -10, -10, 10, 10, 0.1, Brushes.Black, Brushes.Blue, 1, Brushes.White, 1, 2);
        }

        /// <summary>
        /// Attaches the canvas double-click zoom and builds a colour legend that appears as the
        /// canvas tooltip.
        /// </summary>
        private void InitializeChartHelpers()
        {
            int width = 20;
            int height = 10;
            Thickness margin = new Thickness(0, 0, 5, 0);
            Thickness thick = new Thickness(1);
            Brush brush = Brushes.Black;

            // Hooked on MouseDown rather than a double-click event; CavasMouseDoubleClickEvent
            // itself filters for a left button with a click count of two.
            ChartCanvas.MouseDown += CavasMouseDoubleClickEvent;
            // The legend pairs a swatch with a caption for each chart state: selected zone, active
            // zones with and without non-tripping, and inactive zones.
            StackPanel sp = new StackPanel
            {
                Children =
                {
                    new Label()
                    {
                        Content = "Double Click to Zoom"
                    },
                    new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Children =
                        {
                            new Border()
                            {
                                // Swatch colours come from ColorsSchema, so the legend follows any
                                // change to the chart colours defined there.
                                Background = ColorsSchema.ChartSelectedColor,
                                Width = width,
                                Height = height,
                                Margin = margin,
                                BorderThickness = thick,
                                BorderBrush = brush
                            },
                            new Label()
                            {
                                Content = "Current Zone"
                            }
                        }
                    },
                    new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Children =
                        {
                            new Border()
                            {
                                Background = ColorsSchema.ChartDefaultColor,
                                Width = width,
                                Height = height,
                                Margin = margin,
                                BorderThickness = thick,
                                BorderBrush = brush
                            },
                            new Label()
                            {
                                Content = "Active Zone(s) (W/O Non-Tripping)"
                            }
                        }
                    },
                    new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Children =
                        {
                            new Border()
                            {
                                Background = ColorsSchema.ChartNonTrippingColor,
                                Width = width,
                                Height = height,
                                Margin = margin,
                                BorderThickness = thick,
                                BorderBrush = brush
                            },
                            new Label()
                            {
                                Content = "Active Zone(s) (Non-Tripping Only)"
                            }
                        }
                    },
                    new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Children =
                        {
                            new Border()
                            {
                                Background = ColorsSchema.ChartInActiveColor,
                                Width = width,
                                Height = height,
                                Margin = margin,
                                BorderThickness = thick,
                                BorderBrush = brush
                            },
                            new Label()
                            {
                                Content = "Inactive Zone(s)"
                            }
                        }
                    }
                }
            };
            // The whole legend panel is the tooltip, so it appears on hover over the canvas.
            ChartCanvas.ToolTip = sp;
        }
        #endregion

        #region chart building methods
        /// <summary>
        /// Invoke the new thread for performing a drawing task
        /// </summary>
        private void Draw()
        {
            // The loading indicator is shown even when a lock prevents the draw pass from
            // starting.
            Chart.ShowIsLoading();
            // Each call starts its own independent pass; several quick edits start several delayed
            // passes, which then run one after another under the named mutex.
            if(!LoadingFileLock && !LoadingAppLock)
                Task.Factory.StartNew(DrawThread);
        }

        /// <summary>
        /// A thread for drawing
        /// </summary>
        private async void DrawThread()
        {
            // Cleared when this pass starts waiting and set only after the locked drawing step
            // returns.
            NoPrilelixUnlock = false;
            // ConfigureAwait(false) lets the rest run on a thread-pool thread, so the library call
            // below stays off the UI thread and chart drawing must be marshalled back with
            // Dispatcher.Invoke.
            await Task.Delay(DrawDelay).ConfigureAwait(false);
            // Blocks until the named mutex is free, then parses the library output and draws while
            // still holding it.
            LockNoPrilelix();
            NoPrilelixUnlock = true;
        }

        /// <summary>
        /// A Method for calling OPrilelixTheoRio method in RTMSLIB, which will draw and update the X-Y cooridnate list in each zone
        /// </summary>
        private void DrawWithRTMSlib()
        {
            // Produces one parameter dictionary per zone id; the keys read below (paramString,
            // FaultCat, CurrentZoneNdx, fGCMagOrR, fGCAngOrX) must all be present in each
            // dictionary.
            Dictionary<int, Dictionary<string, string>> zone_param_list = MainFileController.GenerateParamStrings(MainTestObjectController);
            // One ManagedClass instance serves every zone in this pass and is disposed after the
            // loop.
            ManagedClass ctm = new ManagedClass();
            foreach (KeyValuePair<int, Dictionary<string, string>> zone_id_param_pair in zone_param_list)
            {
                int zone_id = zone_id_param_pair.Key;
                Dictionary<string, string> params_str = zone_id_param_pair.Value;

                //get the string
                string mystr = ctm.CallOPrilelixTheoRio(params_str["paramString"],
                                      Convert.ToInt32(params_str["FaultCat"]),
                                      Convert.ToInt32(params_str["CurrentZoneNdx"]),
                                      Convert.ToDouble(params_str["fGCMagOrR"]),
                                      Convert.ToDouble(params_str["fGCAngOrX"]));

                // Drops the first four and the last two characters before splitting; a returned
                // string of length 20 keeps the 14 characters at indices 4 to 17.
                mystr = mystr.Substring(4, mystr.Length - 6);
                // Splits on semicolons, drops empty entries and trims each one; for example "1.5,
                // 2.0; 3.0, -1.0;" gives the two entries "1.5, 2.0" and "3.0, -1.0".
                List<string> splitted_list = mystr.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToList();
                List<List<double>> positions = new List<List<double>>();
                foreach (string item in splitted_list)
                {
                    // Each point is stored as a two-element list of X then Y; continuing the
                    // example, positions becomes [[1.5, 2.0], [3.0, -1.0]].
                    List<double> temp = new List<double>();
                    List<string> split_parts = item.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToList();
                    temp.Add(Convert.ToDouble(split_parts[0]));
                    temp.Add(Convert.ToDouble(split_parts[1]));
                    positions.Add(temp);
                }

                try
                {
                    // Any exception while looking up the zone or assigning its coordinates is
                    // swallowed, so that zone keeps the coordinates it had before this pass.
                    MainTestObjectController.MainTestObject.GetZone(zone_id).ShapeCoordinates = positions;
                }
                catch (Exception)
                { }
            }
            // Released only after every zone has been parsed.
            ctm.Dispose();
            //setup the chart for drawing
            this.Dispatcher.Invoke(() =>
            {
                // Invoke is synchronous, so the worker thread waits for the chart to finish
                // drawing and the named mutex stays held until then.
                if (Chart != null)
                    Chart.Draw(MainTestObjectController);
            });

        }

        /// <summary>
        /// A thread for locking RTMSLIB, since it's a not thread-safe library
        /// </summary>
        private void LockNoPrilelix()
        {
            // Wait for the shared lock to become free
            using (Mutex sharedMemoryMutex = new Mutex(false, "NoRaldaVo"))
            {
                // A named Mutex is system-wide, so every process that opens the same name shares
                // this lock and concurrent library calls are serialized.
                Console.WriteLine("Waiting for mutex");
                bool hasHandle = false;
                try
                {
                    // WaitOne with no timeout blocks this thread-pool thread until the mutex can
                    // be taken.
                    hasHandle = sharedMemoryMutex.WaitOne();
                }
                catch (AbandonedMutexException)
                { // The mutex was abandoned in another process,
                    // it is still acquired
                    hasHandle = true;
                }

                // if the handle is not acquired, the lock request timed out
                if (!hasHandle)
                {
                    Console.WriteLine("I have timed out acquiring the mutex and can handle that somehow");
                    return;
                }

                // Hold the lock until drawing is done
                try
                {
                    // The finally block releases the mutex even when the library call or the
                    // parsing throws, so later passes are not blocked forever.
                    DrawWithRTMSlib();
                }
                finally
                {
                    // Release the mutex for the next process
                    sharedMemoryMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// A method for opening an exsiting MCE file
        /// </summary>
        private void OpenFromFile()
        {
            // Set before the file dialog and parsing so that selection events raised while tabs
            // are rebuilt do not start draw passes.
            LoadingFileLock = true;
            // When the controller reports that no file was opened, the current zones are left
            // untouched and only a redraw follows.
            if (MainFileController.OpenFromFile())
            {
                LoadingFileLock = true;
                // From a file, so no default zone is added, and the existing save path is kept.
                InitializeNew(true, false);

                // Given the zone-to-WrapPanel map so that the zones and shapes created while
                // parsing land in the right shape panels.
                MainFileController.ParseOpenFile(this.ZonesShapesHolder);
            }
            // Cleared before Draw, otherwise Draw would see the lock and skip the pass.
            LoadingFileLock = false;
            this.Draw();
        }

        /// <summary>
        /// Give user a warning when they want to add a settings group, but reaching the maximum you can have.
        /// </summary>
        private void ShowWarningWhenReachZoneLimit()
        {
            // Shared by AddZone, DuplicateZone and a rejected fault-loop change; the limit shown
            // is _BASE.MAX_ZONES_PER_FAULT_TYPE.
            MessageBox.Show(String.Format("Reached {0} zones per fault category limit!", _BASE.MAX_ZONES_PER_FAULT_TYPE), "Unable to Add A Zone",
                                       MessageBoxButton.OK, MessageBoxImage.Warning);
        }
        #endregion

        #region create/delete ui components
        //
        // Message regarding events need to be generated every time we make any dynamic change to the UI
        // due to limitations in WPF in terms of bi-directional binding needs the addresses exposed
        // to the view otherwose the view will not show the correct update as argument passed is shallow copy
        //

        /// <summary>
        /// Add a new zone/settings group. This is a witrapper function of AddZoneUI
        /// </summary>
        /// <param name="if_from_file">Whether adding this zone from an MCE file</param>
        /// <param name="is_mho_zone">Whether this zone is a MHO Zone/MHO Settings Group</param>
        /// <returns></returns>
        private int AddZone(bool if_from_file, bool is_mho_zone)
        {
            // The model hands out the new zone id, or a negative value when no more zones can be
            // added; a negative id means no tab is built and the warning is shown.
            int new_id = MainTestObjectController.MainTestObject.AddZone(if_from_file, is_mho_zone);
            if (new_id >= 0)
            {
                if (is_mho_zone)
                {
                    // Marks the model zone as a mho zone so later code, such as DuplicateZone, can
                    // choose mho shapes for it.
                    MainTestObjectController.MainTestObject.GetZone(new_id).IsMhoZone = true;
                }
                // The UI is built only after the model zone exists, because AddZoneUI binds
                // directly to GetZone(new_id).
                AddZoneUI(new_id, if_from_file, is_mho_zone);
            }
            else
            {
                ShowWarningWhenReachZoneLimit();
            }
            // Callers get the negative id on failure; DuplicateZone relies on that check before
            // copying.
            return new_id;
        }

        /// <summary>
        /// Delete a zone/a settings group
        /// </summary>
        /// <param name="zone_id">The zone id needs to be deleted</param>
        private void DeleteZone(int zone_id)
        {
            // The tab must be looked up before the Zones entry is removed below.
            ZoneTabs.Items.Remove(Zones[zone_id]);

            Zones.Remove(zone_id);
            ZonesShapesHolder.Remove(zone_id);
            // All three maps are cleared for this id so that a later zone reusing the id does not
            // collide when AddZoneUI adds its entries.
            Shapes.Remove(zone_id);

            MainTestObjectController.MainTestObject.DeleteZone(zone_id);

            // Deleting the last tab immediately creates a fresh default zone, so the window always
            // shows at least one zone.
            if (ZoneTabs.Items.Count == 0)
            {
                AddZone(false, false);
            }
        }

        /// <summary>
        /// Deep copy an existing zone, i.e. Duplicating an existing zone.
        /// </summary>
        /// <param name="zone_id">The zone id wants to be duplicated</param>
        private int DuplicateZone(int zone_id)
        {
            // The from-file flag is passed so that no default shape is added; the copy then ends
            // up with exactly as many shapes as the source.
            int new_id = AddZone(true, false);
            if (new_id >= 0)
            {
                Zone new_zone = MainTestObjectController.MainTestObject.GetZone(new_id);
                Zone zone_to_copy = MainTestObjectController.MainTestObject.GetZone(zone_id);

                // The label gains a suffix, for example "Zone 1" becomes "Zone 1 Copy".
                new_zone.Label = zone_to_copy.Label + " Copy";
                new_zone.DistanceType = zone_to_copy.DistanceType;
                new_zone.FaultLoop = zone_to_copy.FaultLoop;
                new_zone.dTripTime = zone_to_copy.dTripTime;
                new_zone.IsActive = zone_to_copy.IsActive;
                new_zone.bIsAutoClose = zone_to_copy.bIsAutoClose;
                new_zone.bIsInvertAll = zone_to_copy.bIsInvertAll;
                new_zone.IsMhoZone = zone_to_copy.IsMhoZone;

                // Each source shape gets a new default shape in the copy, whose fields are then
                // overwritten one by one; shape ids in the copy come from the model, not from the
                // source ids.
                foreach (Shape shape in zone_to_copy.Shapes.Values)
                {
                    int new_shape_id;
                    if (new_zone.IsMhoZone)
                    {
                        // Relies on ZonesShapesHolder holding the new zone's panel; that entry
                        // exists because the new tab was built through AddZone as a non-mho zone.
                        new_shape_id = AddShape(new_id, ZonesShapesHolder[new_id], true);
                    }
                    else
                    {
                        new_shape_id = AddShape(new_id, ZonesShapesHolder[new_id], false);
                    }


                    Shape new_shape = new_zone.GetShape(new_shape_id);

                    new_shape.eType = shape.eType;
                    new_shape.dLineX = shape.dLineX;
                    new_shape.dLineY = shape.dLineY;
                    new_shape.dLineAngle = shape.dLineAngle;
                    new_shape.dArcX = shape.dArcX;
                    new_shape.dArcY = shape.dArcY;
                    new_shape.dArcRadius = shape.dArcRadius;
                    new_shape.dArcStartAngle = shape.dArcStartAngle;
                    new_shape.dArcEndAngle = shape.dArcEndAngle;
                    new_shape.bArcDirection = shape.bArcDirection;
                    new_shape.dLinePZ = shape.dLinePZ;
                    new_shape.dLinePPhi = shape.dLinePPhi;
                    new_shape.dLinePAngle = shape.dLinePAngle;
                    new_shape.dArcPZ = shape.dArcPZ;
                    new_shape.dArcPPhi = shape.dArcPPhi;
                    new_shape.dArcPRadius = shape.dArcPRadius;
                    new_shape.dArcPStartAngle = shape.dArcPStartAngle;
                    new_shape.dArcPEndAngle = shape.dArcPEndAngle;
                    new_shape.bArcPDirection = shape.bArcPDirection;
                    new_shape.dMhoReach = shape.dMhoReach;
                    new_shape.dMhoOffset = shape.dMhoOffset;
                    new_shape.dMhoAngle = shape.dMhoAngle;
                    new_shape.bIsInverted = shape.bIsInverted;
                }

                // The duplicate was appended as the last tab; the steps below move it to just
                // after the source tab.
                TabItem old_zone_tab = Zones[zone_id];
                TabItem new_zone_tab = Zones[new_id];

                int old_zone_tab_index = ZoneTabs.Items.IndexOf(old_zone_tab);
                ZoneTabs.Items.Remove(new_zone_tab);
                // With tabs [A, B, C], duplicating A gives [A, B, C, A'] and then, after the
                // remove and insert at index 1, [A, A', B, C].
                ZoneTabs.Items.Insert(old_zone_tab_index + 1, new_zone_tab);

                // The model's zone order is rearranged the same way so that it matches the tab
                // order.
                int old_zone_ordered_index = MainTestObjectController.MainTestObject.ZoneIDsInOrderedList.IndexOf(zone_id);
                MainTestObjectController.MainTestObject.ZoneIDsInOrderedList.Remove(new_id);
                MainTestObjectController.MainTestObject.ZoneIDsInOrderedList.Insert(old_zone_ordered_index + 1, new_id);

                // Selecting the copy raises the tab selection handler, which makes it the active
                // zone.
                ZoneTabs.SelectedIndex = old_zone_tab_index + 1;
            }
            else
            {
                ShowWarningWhenReachZoneLimit();
            }
            return new_id;

        }

        /// <summary>
        /// Add a shape (trapezoid, line etc.) to a specific zone/settings group
        /// </summary>
        /// <param name="zone_id">The zone id wants to add this shape into</param>
        /// <param name="zone_grid_sv_wp">The sorresponding UI component for the container of shapes</param>
        /// <param name="is_mho_zone">Whether the zone/settings group is a MHO Zone/MHO Settings Group</param>
        /// <returns></returns>
        private int AddShape(int zone_id, WrapPanel zone_grid_sv_wp, bool is_mho_zone)
        {
            // Adds a shape to the model, builds its group box, inserts it into the zone's panel
            // and records it in Shapes; returns the new shape id.
            int shape_id;
            if (is_mho_zone)
            {
                // Mho zones get a mho segment with fixed starting values; every other zone gets a
                // Cartesian line created with zeros.
                shape_id = MainTestObjectController.MainTestObject.GetZone(zone_id).AddMho(1, 1, 0);
            }
            else
            {
                shape_id = MainTestObjectController.MainTestObject.GetZone(zone_id).AddLine(0, 0, 0, false);
            }
            GroupBox zone_grid_sv_wp_gb = AddShapeUI(zone_id, shape_id, zone_grid_sv_wp, is_mho_zone);

            // The add button sits last in a non-mho panel, so new boxes go just before it: a panel
            // holding only the button (Count 1) inserts at 0, and one with two shapes plus the
            // button (Count 3) inserts at 2; an empty panel inserts at 0.
            int wp_count = zone_grid_sv_wp.Children.Count == 0 ? 0 : zone_grid_sv_wp.Children.Count - 1;
            zone_grid_sv_wp.Children.Insert(wp_count, zone_grid_sv_wp_gb);
            // Throws if AddZoneUI has not created Shapes[zone_id] yet, so a zone must have its UI
            // before shapes are added.
            Shapes[zone_id].Add(shape_id, zone_grid_sv_wp_gb);

            return shape_id;
        }

        /// <summary>
        /// Delete a shape (trapezoid, line etc.) from a specific zone/settings group
        /// </summary>
        /// <param name="zone_id">The zone id wants to delete this shape from</param>
        /// <param name="shape_id">The shape id needs to be deleted</param>
        /// <param name="zone_grid_sv_wp">The sorresponding UI component for the container of shapes</param>
        private void DeleteShape(int zone_id, int shape_id, WrapPanel zone_grid_sv_wp)
        {
            // Looks up the group box before the Shapes entry is removed, because it is needed to
            // take the box off the panel.
            GroupBox zone_grid_sv_wp_gb = Shapes[zone_id][shape_id];

            zone_grid_sv_wp.Children.Remove(zone_grid_sv_wp_gb);
            Shapes[zone_id].Remove(shape_id);

            MainTestObjectController.MainTestObject.GetZone(zone_id).DeleteShape(shape_id);
            // A zone is never left without a shape: removing the last one adds a default Cartesian
            // line.
            if (Shapes[zone_id].Count == 0)
            {
                AddShape(zone_id, zone_grid_sv_wp, false);
            }
        }

        #region BASIC UI
        /// <summary>
        /// Helper function used by AddZone, which implements the basic UI for a zone/settings group
        /// </summary>
        /// <param name="zone_id"></param>
        /// <param name="if_from_file"></param>
        /// <param name="is_mho_zone"></param>
        private void AddZoneUI(int zone_id, bool if_from_file, bool is_mho_zone)
        {
            // Builds a zone's tab: a header with the bound label plus duplicate and delete
            // buttons, a settings area, and a scrolling panel of shape group boxes.
            TabItem tabItem = new TabItem();

            // Update things in the main window structure
            Zones.Add(zone_id, tabItem);
            // Created together with the Zones entry so that AddShape can register shapes for this
            // zone straight away.
            Shapes.Add(zone_id, new Dictionary<int, GroupBox>());

            // Instantiate and structure GUI for tab
            ZoneTabs.Items.Add(tabItem);
            // Selecting the new tab raises the tab selection handler, which also sets ActiveZone;
            // ActiveZone is also set directly on the next statement.
            ZoneTabs.SelectedItem = tabItem;

            // Adding the zone id of this zone tab as what the MainTestObjectController has
            MainTestObjectController.MainTestObject.ActiveZone = zone_id;

            // The header has a star column for the label and two fixed 20-unit columns for the
            // buttons.
            Grid grid = new Grid()
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition() {Width = new GridLength(20) },
                    new ColumnDefinition() {Width = new GridLength(20)}
                }
            };
            Label zone_label = new Label()
            {
                Width = 75,
                VerticalAlignment = VerticalAlignment.Center,
            };
            zone_label.SetValue(Grid.ColumnProperty, 0);
            grid.Children.Add(zone_label);

            AccessText zone_label_accesstext = new AccessText()
            {
                Style = ZoneTabs.Resources["TabItemLabel"] as Style,
                TextWrapping = TextWrapping.Wrap,
                Text = "Test"
            };
            // Bound to the zone's Label, so editing the Label text box renames the tab header as
            // well.
            zone_label_accesstext.SetBinding(AccessText.TextProperty, new Binding { Path = new PropertyPath("Label"), Source = MainTestObjectController.MainTestObject.GetZone(zone_id) });
            zone_label.Content = zone_label_accesstext;

            // The button carries its ZoneID so that DuplicateTabButtonClickEvent knows which zone
            // to copy.
            MyButton duplicate_tab_button = new MyButton
            {
                Style = (Style)ZoneTabs.Resources["CloseButton"],
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
                Height = 15,
                Width = 15,
                FontSize = 10,
                FontFamily = new FontFamily("Webdings"),
                Content = "2",
                ZoneID = zone_id,
                ToolTip = "Duplicate this zone"
            };
            duplicate_tab_button.AddHandler(Button.ClickEvent, new RoutedEventHandler(DuplicateTabButtonClickEvent));
            duplicate_tab_button.SetValue(Grid.ColumnProperty, 1);
            grid.Children.Add(duplicate_tab_button);

            // Carries the same ZoneID so that CloseTabButtonClickEvent knows which zone to remove.
            MyButton close_tab_button = new MyButton
            {
                Style = (Style)ZoneTabs.Resources["CloseButton"],
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
                Height = 15,
                Width = 15,
                FontSize = 10,
                FontFamily = new FontFamily("Webdings"),
                Content = "r",
                ZoneID = zone_id,
                ToolTip = "Delete this zone"
            };
            close_tab_button.AddHandler(Button.ClickEvent, new RoutedEventHandler(CloseTabButtonClickEvent));
            close_tab_button.SetValue(Grid.ColumnProperty, 2);
            grid.Children.Add(close_tab_button);
            tabItem.Header = grid;

            // Row 0 sizes to the settings content and row 1 takes the remaining height for the
            // scrolling shape panel.
            Grid zone_grid = new Grid()
            {
                RowDefinitions =
                {
                    new RowDefinition(){Height = new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition(){Height = new GridLength(1, GridUnitType.Star)}
                }
            };
            tabItem.Content = zone_grid;

            StackPanel zone_grid_sp = new StackPanel();
            zone_grid_sp.SetValue(Grid.RowProperty, 0);
            zone_grid.Children.Add(zone_grid_sp);

            // Four equal columns hold the label, trip time, distance type and fault loop controls.
            Grid zone_grid_sp_grid = new Grid()
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                },

                Style = (Style)this.Resources["VerticalGrid"]
            };
            zone_grid_sp_grid.SetValue(Grid.RowProperty, 0);
            zone_grid_sp.Children.Add(zone_grid_sp_grid);

            // Creating an unique label-textbox pair for binding operations
            zone_grid_sp_grid.Children.Add(AddLabelTextBox(false, 0, (Style)this.Resources["InternalGrid"],
                                                           new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Star), "Label:", "",
                                                           "Label", MainTestObjectController.MainTestObject.GetZone(zone_id)));
            // Placed in column 1; the Label box before it uses column 0, because is_row is false.
            zone_grid_sp_grid.Children.Add(AddLabelTextBox(false, 1, (Style)this.Resources["InternalGrid"],
                                                           new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Star), "Trip Time:", "s",
                                                           "dTripTime", MainTestObjectController.MainTestObject.GetZone(zone_id)));

            Grid zone_grid_sp_grid_Zone = new Grid { Style = (Style)this.Resources["InternalGrid"] };
            zone_grid_sp_grid_Zone.SetValue(Grid.ColumnProperty, 2);

            zone_grid_sp_grid.Children.Add(zone_grid_sp_grid_Zone);

            // Item order fixes the values written to DistanceType: 0 Tripping, 1 Starting, 2
            // Extended, 3 Non Tripping.
            ComboBox zone_grid_sp_grid_Zone_ComboBox = new ComboBox
            {
                Style = (Style)this.Resources["MyComboBox"],
                SelectedIndex = 0,
                Items =
                {
                    new ComboBoxItem()
                    {
                        Content = "Tripping"
                    },
                    new ComboBoxItem()
                    {
                        Content = "Starting"
                    },new ComboBoxItem()
                    {
                        Content = "Extended"
                    },
                    new ComboBoxItem()
                    {
                        Content = "Non Tripping"
                    }
                },
                ToolTip = "Change the zone type"
            };
            // The ComboBox overload binds SelectedIndex to DistanceType and hooks OnChangedEvent,
            // so changing the type redraws.
            SetBinding(zone_grid_sp_grid_Zone_ComboBox, "DistanceType", MainTestObjectController.MainTestObject.GetZone(zone_id));
            zone_grid_sp_grid_Zone.Children.Add(zone_grid_sp_grid_Zone_ComboBox);

            Grid zone_grid_sp_grid_Fault_Type = new Grid { Style = (Style)this.Resources["InternalGrid"] };
            zone_grid_sp_grid_Fault_Type.SetValue(Grid.ColumnProperty, 3);

            zone_grid_sp_grid.Children.Add(zone_grid_sp_grid_Fault_Type);

            // Item positions 0 to 9 are the fault loop values that OnChangeFaultTypeEvent casts to
            // eFaultLoops, so the order must match that enum.
            MyComboBox zone_grid_sp_grid_Fault_Type_ComboBox = new MyComboBox
            {
                Style = (Style)this.Resources["MyComboBox"],
                SelectedIndex = 0,
                Items =
                {
                    new ComboBoxItem()
                    {
                        Content = "ALL"
                    },
                    new ComboBoxItem()
                    {
                        Content = "LE"
                    },
                    new ComboBoxItem()
                    {
                        Content = "LL"
                    },
                    new ComboBoxItem()
                    {
                        Content = "L1E"
                    },
                    new ComboBoxItem()
                    {
                        Content = "L2E"
                    },
                    new ComboBoxItem()
                    {
                        Content = "L3E"
                    },
                    new ComboBoxItem()
                    {
                        Content = "L1L2L3"
                    },
                    new ComboBoxItem()
                    {
                        Content = "L1L2"
                    },
                    new ComboBoxItem()
                    {
                        Content = "L2L3"
                    },
                    new ComboBoxItem()
                    {
                        Content = "L3L1"
                    }
                },
                ToolTip = "Change the fault loop type",
                ZoneID = zone_id
            };

            // OneWay, so the selection never writes FaultLoop directly; OnChangeFaultTypeEvent
            // checks the change with the model first and writes FaultLoop only when it is
            // accepted.
            zone_grid_sp_grid_Fault_Type_ComboBox.SetBinding(Selector.SelectedIndexProperty, new Binding { Path = new PropertyPath("FaultLoop"),
                                                             Source = MainTestObjectController.MainTestObject.GetZone(zone_id), Mode = BindingMode.OneWay });
            // Reads the new index and the zone id from this MyComboBox when the selection changes.
            zone_grid_sp_grid_Fault_Type_ComboBox.AddHandler(Selector.SelectionChangedEvent, new RoutedEventHandler(OnChangeFaultTypeEvent));
            zone_grid_sp_grid_Fault_Type.Children.Add(zone_grid_sp_grid_Fault_Type_ComboBox);

            Grid zone_grid_sp_grid_more_options = new Grid()
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)}
                },
                Style = this.FindResource("VerticalGrid") as Style
            };
            zone_grid_sp_grid_more_options.SetValue(Grid.RowProperty, 1);
            zone_grid_sp.Children.Add(zone_grid_sp_grid_more_options);



            // Bound to IsActive through the CheckBox overload, whose click handler redraws; the
            // same holds for the two boxes after it.
            CheckBox zone_grid_sp_grid_more_options_checkbox = new CheckBox
            {
                Style = (Style)this.Resources["LeftAlignCheckBox"],
                Content = new AccessText() { Text = "Enabled" },
                ToolTip = "Make this zone active/inactive"
            };
            SetBinding(zone_grid_sp_grid_more_options_checkbox, "IsActive", MainTestObjectController.MainTestObject.GetZone(zone_id));
            zone_grid_sp_grid_more_options_checkbox.SetValue(Grid.ColumnProperty, 0);
            zone_grid_sp_grid_more_options.Children.Add(zone_grid_sp_grid_more_options_checkbox);

            CheckBox zone_grid_sp_grid_more_options_checkbox2 = new CheckBox
            {
                Style = (Style)this.Resources["LeftAlignCheckBox"],
                Content = new AccessText() { Text = "Autoclose" },
                ToolTip = "Automatically close the segment"
            };
            SetBinding(zone_grid_sp_grid_more_options_checkbox2, "bIsAutoClose", MainTestObjectController.MainTestObject.GetZone(zone_id));
            zone_grid_sp_grid_more_options_checkbox2.SetValue(Grid.ColumnProperty, 1);
            zone_grid_sp_grid_more_options.Children.Add(zone_grid_sp_grid_more_options_checkbox2);

            CheckBox zone_grid_sp_grid_more_options_checkbox3 = new CheckBox
            {
                Style = (Style)this.Resources["LeftAlignCheckBox"],
                Content = new AccessText() { Text = "Flip Operation" },
                ToolTip = "Flip the operation zone inside/outside"
            };
            SetBinding(zone_grid_sp_grid_more_options_checkbox3, "bIsInvertAll", MainTestObjectController.MainTestObject.GetZone(zone_id));
            zone_grid_sp_grid_more_options_checkbox3.SetValue(Grid.ColumnProperty, 2);
            zone_grid_sp_grid_more_options.Children.Add(zone_grid_sp_grid_more_options_checkbox3);

            // The scroll viewer sits in the star row so that a long list of shapes scrolls instead
            // of stretching the tab.
            ScrollViewer zone_grid_sv = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto
            };
            zone_grid_sv.SetValue(Grid.RowProperty, 1);
            zone_grid.Children.Add(zone_grid_sv);

            WrapPanel zone_grid_sv_wp = new WrapPanel();
            zone_grid_sv.Content = zone_grid_sv_wp;

            // Only non-mho zones get the add button and a ZonesShapesHolder entry, so a mho zone
            // keeps only the segment created for it.
            if (!is_mho_zone)
            {
                // The button carries the zone id and its own panel, so the add handler needs no
                // lookup.
                MyButton zone_grid_sv_wp_addShapeBtn = new MyButton
                {
                    Style = (Style)ZoneTabs.Resources["AddButton"],
                    Content = "+",
                    ZoneID = zone_id,
                    ShapeParent = zone_grid_sv_wp,
                    ToolTip = "Add a new segment"
                };
                zone_grid_sv_wp_addShapeBtn.AddHandler(Button.ClickEvent, new RoutedEventHandler(AddNewShapeButtonClickEvent));
                zone_grid_sv_wp.Children.Add(zone_grid_sv_wp_addShapeBtn);

                ZonesShapesHolder.Add(zone_id, zone_grid_sv_wp);
            }

            // if it's not loaded from the file, we will add a default shape
            if (!if_from_file)
            {
                // A new zone gets one starting shape; zones built from a file or by duplication
                // leave it empty for the caller to fill.
                AddShape(zone_id, zone_grid_sv_wp, is_mho_zone);
            }
        }


        /// <summary>
        /// Add a shape(trapezoid, arc, etc) into the corresponding zone UI with binding
        /// This is a helper function for AddShape, which is supposed to be called only in AddShape and AddZoneUI
        /// </summary>
        /// <param name="zone_id"></param>
        /// <param name="shape_id"></param>
        /// <param name="zone_grid_sv_wp"></param>
        /// <param name="is_mho_zone"></param>
        /// <returns></returns>
        private GroupBox AddShapeUI(int zone_id, int shape_id, WrapPanel zone_grid_sv_wp, bool is_mho_zone)
        {
            // Builds the group box for one shape: header name, type selector, the field rows for
            // the current shape type and an invert box; mho zones get only the field rows.
            GroupBox zone_grid_sv_wp_gb = new GroupBox
            {
                Style = (Style)this.Resources["ShapeGroupBox"],
            };

            string segment_name = "";
            if (is_mho_zone)
            {
                segment_name = "Mho Segment";
            }
            else
            {
                // Shape ids start at 0, so shape_id 0 is shown as "Segment #1" and shape_id 2 as
                // "Segment #3".
                segment_name = "Segment #" + (shape_id + 1);
            }

            StackPanel zone_grid_sv_wp_gb_sp_name = new StackPanel
            {

                Orientation = Orientation.Horizontal,
                Children =
                    {
                        new AccessText
                        {
                            VerticalAlignment = VerticalAlignment.Center,
                            Text =  segment_name
                        }
                    }
            };

            // Carries the zone id, shape id and panel so CloseShapeButtonClickEvent can remove
            // both the model shape and its box.
            MyButton zone_grid_sv_wp_gb_sp_name_removeBtn = new MyButton
            {
                Style = (Style)ZoneTabs.Resources["CloseButton"],
                Margin = new Thickness(5, 0, 0, 0),
                Content = "r",
                FontFamily = new FontFamily("Webdings"),
                ZoneID = zone_id,
                ShapeID = shape_id,
                ShapeParent = zone_grid_sv_wp,
                ToolTip = "Delete this segment"
            };
            zone_grid_sv_wp_gb_sp_name_removeBtn.AddHandler(Button.ClickEvent, new RoutedEventHandler(CloseShapeButtonClickEvent));

            // Mho segments have no delete button, so DeleteShape is reached only for non-mho
            // zones.
            if (!is_mho_zone)
            {
                zone_grid_sv_wp_gb_sp_name.Children.Add(zone_grid_sv_wp_gb_sp_name_removeBtn);
            }

            zone_grid_sv_wp_gb.Header = zone_grid_sv_wp_gb_sp_name;

            StackPanel zone_grid_sv_wp_gb_sp = new StackPanel();
            zone_grid_sv_wp_gb.Content = zone_grid_sv_wp_gb_sp;

            // The combo holds the ids, the panel and its own group box (Object) so that
            // OnChangeShapeEvent can rebuild this box in place when the type changes.
            MyComboBox zone_grid_sv_wp_sp_cb = new MyComboBox
            {
                Style = (Style)this.Resources["MyComboBox"],
                SelectedIndex = 0,
                Margin = new Thickness(0, 0, 0, 5),
                ZoneID = zone_id,
                ShapeID = shape_id,
                Items =
                        {
                            new ComboBoxItem()
                            {
                                // Item order sets the eType index values: 0 Line(Cartesian), 1
                                // Arc(Cartesian), 2 Line(Polar), 3 Arc(Polar).
                                Content = "Line(Cartesian)"
                            },
                            new ComboBoxItem()
                            {
                                Content = "Arc(Cartesian)"
                            },
                            new ComboBoxItem()
                            {
                                Content = "Line(Polar)"
                            },
                            new ComboBoxItem()
                            {
                                Content = "Arc(Polar)"
                            }
                        },
                ShapeParent = zone_grid_sv_wp,
                Object = zone_grid_sv_wp_gb,
                ToolTip = "Change the segment drawing method"
            };

            // SelectedIndex is bound to the shape's eType; the field rows below are picked from
            // eType, so a type change needs the rebuilt box that OnChangeShapeEvent supplies.
            zone_grid_sv_wp_sp_cb.SetBinding(Selector.SelectedIndexProperty, new Binding { Path = new PropertyPath("eType"), Source = MainTestObjectController.MainTestObject.GetZone(zone_id).GetShape(shape_id) });
            // Hooked after the binding has set the initial index, so building the box does not
            // fire a rebuild.
            zone_grid_sv_wp_sp_cb.AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler(OnChangeShapeEvent));


            if (!is_mho_zone)
            {
                zone_grid_sv_wp_gb_sp.Children.Add(zone_grid_sv_wp_sp_cb);
            }


            // Picks the field rows from the model's current eType; a value matching none of the
            // five types gives a box with no fields.
            eShapeTypes shape_type = (eShapeTypes)MainTestObjectController.MainTestObject.GetZone(zone_id).GetShape(shape_id).eType;
            if (shape_type == eShapeTypes.ARC)
            {
                AddUIArc(zone_id, shape_id, zone_grid_sv_wp_gb_sp);
            }
            else if (shape_type == eShapeTypes.LINE)
            {
                AddUILine(zone_id, shape_id, zone_grid_sv_wp_gb_sp);
            }
            else if (shape_type == eShapeTypes.ARCP)
            {
                AddUIArcP(zone_id, shape_id, zone_grid_sv_wp_gb_sp);
            }
            else if (shape_type == eShapeTypes.LINEP)
            {
                AddUILineP(zone_id, shape_id, zone_grid_sv_wp_gb_sp);
            }
            else if (shape_type == eShapeTypes.MHO)
            {
                AddUIMho(zone_id, shape_id, zone_grid_sv_wp_gb_sp);
            }


            // Bound to bIsInverted through the CheckBox overload, so a click also redraws.
            CheckBox zone_grid_sv_wp_gb_sp_cb = new CheckBox
            {
                Style = (Style)this.Resources["RightAlignCheckBox"],
                Content = "Invert",
                ToolTip = "Invert the segment area"
            };
            SetBinding(zone_grid_sv_wp_gb_sp_cb, "bIsInverted", MainTestObjectController.MainTestObject.GetZone(zone_id).GetShape(shape_id));
            if (!is_mho_zone)
            {
                zone_grid_sv_wp_gb_sp.Children.Add(zone_grid_sv_wp_gb_sp_cb);
            }



            // The caller decides where the box goes in the panel and records it in Shapes.
            return zone_grid_sv_wp_gb;
        }

        /// <summary>
        /// UI for a Cartesian Line
        /// </summary>
        /// <param name="zone_id"></param>
        /// <param name="shape_id"></param>
        /// <param name="zone_grid_sv_wp_gb_sp"></param>
        private void AddUILine(int zone_id, int shape_id, StackPanel zone_grid_sv_wp_gb_sp)
        {
            // Three rows, 0 to 2, each a label and a bound text box with its unit, all bound to
            // one shape; the other shape builders follow the same pattern.
            zone_grid_sv_wp_gb_sp.Children.Add(AddLabelTextBox(true, 0, (Style)this.Resources["OutterGrid"],
                                                                new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), "X:", "Ω",
                                                                "dLineX", MainTestObjectController.MainTestObject.GetZone(zone_id).GetShape(shape_id)));
            zone_grid_sv_wp_gb_sp.Children.Add(AddLabelTextBox(true, 1, (Style)this.Resources["OutterGrid"],
                                                                new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), "Y:", "Ω",
                                                                "dLineY", MainTestObjectController.MainTestObject.GetZone(zone_id).GetShape(shape_id)));
            zone_grid_sv_wp_gb_sp.Children.Add(AddLabelTextBox(true, 2, (Style)this.Resources["OutterGrid"],
                                                                new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), "Angle:", "°",
                                                                "dLineAngle", MainTestObjectController.MainTestObject.GetZone(zone_id).GetShape(shape_id)));
        }

        /// <summary>
        /// UI for Polar Line
        /// </summary>
        /// <param name="zone_id"></param>
        /// <param name="shape_id"></param>
        /// <param name="zone_grid_sv_wp_gb_sp"></param>
        private void AddUILineP(int zone_id, int shape_id, StackPanel zone_grid_sv_wp_gb_sp)
        {
            // Polar line fields: magnitude, phase and angle, bound to the P-suffixed properties.
            zone_grid_sv_wp_gb_sp.Children.Add(AddLabelTextBox(true, 0, (Style)this.Resources["OutterGrid"],
                                                               new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), "Z:", "Ω", "dLinePZ",
                                                               MainTestObjectController.MainTestObject.GetZone(zone_id).GetShape(shape_id)));
            zone_grid_sv_wp_gb_sp.Children.Add(AddLabelTextBox(true, 1, (Style)this.Resources["OutterGrid"],
                                                               new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), "Phi:", "°", "dLinePPhi",
                                                               MainTestObjectController.MainTestObject.GetZone(zone_id).GetShape(shape_id)));
            zone_grid_sv_wp_gb_sp.Children.Add(AddLabelTextBox(true, 2, (Style)this.Resources["OutterGrid"],
                                                               new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), "Angle:", "°", "dLinePAngle",
                                                               MainTestObjectController.MainTestObject.GetZone(zone_id).GetShape(shape_id)));
        }

        /// <summary>
        /// UI for Cartesian Arc
        /// </summary>
        /// <param name="zone_id"></param>
        /// <param name="shape_id"></param>
        /// <param name="zone_grid_sv_wp_gb_sp"></param>
        private void AddUIArc(int zone_id, int shape_id, StackPanel zone_grid_sv_wp_gb_sp)
        {
            // Five numeric rows, 0 to 4, followed by the direction selector in row 5.
            zone_grid_sv_wp_gb_sp.Children.Add(AddLabelTextBox(true, 0, (Style)this.Resources["OutterGrid"],
                                                               new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), "X:", "Ω",
                                                               "dArcX", MainTestObjectController.MainTestObject.GetZone(zone_id).GetShape(shape_id)));
            zone_grid_sv_wp_gb_sp.Children.Add(AddLabelTextBox(true, 1, (Style)this.Resources["OutterGrid"],
                                                               new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), "Y:", "Ω",
                                                               "dArcY", MainTestObjectController.MainTestObject.GetZone(zone_id).GetShape(shape_id)));
            zone_grid_sv_wp_gb_sp.Children.Add(AddLabelTextBox(true, 2, (Style)this.Resources["OutterGrid"],
                                                               new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), "Radius:", "Ω",
                                                               "dArcRadius", MainTestObjectController.MainTestObject.GetZone(zone_id).GetShape(shape_id)));
            zone_grid_sv_wp_gb_sp.Children.Add(AddLabelTextBox(true, 3, (Style)this.Resources["OutterGrid"],
                                                               new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), "Start Angle:", "°",
                                                               "dArcStartAngle", MainTestObjectController.MainTestObject.GetZone(zone_id).GetShape(shape_id)));
            zone_grid_sv_wp_gb_sp.Children.Add(AddLabelTextBox(true, 4, (Style)this.Resources["OutterGrid"],
                                                               new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), "End Angle:", "°",
                                                               "dArcEndAngle", MainTestObjectController.MainTestObject.GetZone(zone_id).GetShape(shape_id)));

            // Item positions set the bound value: index 0 is CCW and index 1 is CW.
            ComboBox arc_direciton_combobox = new ComboBox
            {
                Items =
                {
                    new ComboBoxItem()
                    {
                        Content = "CCW"
                    },
                    new ComboBoxItem()
                    {
                        Content = "CW"
                    },

                },
                ToolTip = "Switch between Counter-Clockwise/Clockwise"
            };
            // Bound to bArcDirection through the ComboBox overload, so a direction change redraws.
            zone_grid_sv_wp_gb_sp.Children.Add(AddLabelComboBox(true, 5, (Style)this.Resources["OutterGrid"],
                                                               new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), "Direction:", arc_direciton_combobox,
                                                               "bArcDirection", MainTestObjectController.MainTestObject.GetZone(zone_id).GetShape(shape_id)));
        }

        /// <summary>
        /// UI for Polar Arc
        /// </summary>
        /// <param name="zone_id"></param>
        /// <param name="shape_id"></param>
        /// <param name="zone_grid_sv_wp_gb_sp"></param>
        private void AddUIArcP(int zone_id, int shape_id, StackPanel zone_grid_sv_wp_gb_sp)
        {
            // Polar arc fields mirror the Cartesian arc rows but bind to the P-suffixed
            // properties, with the direction selector again in row 5.
            zone_grid_sv_wp_gb_sp.Children.Add(AddLabelTextBox(true, 0, (Style)this.Resources["OutterGrid"],
                                                               new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), "Z:", "Ω", "dArcPZ",
                                                               MainTestObjectController.MainTestObject.GetZone(zone_id).GetShape(shape_id)));
            zone_grid_sv_wp_gb_sp.Children.Add(AddLabelTextBox(true, 1, (Style)this.Resources["OutterGrid"],
                                                               new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), "Phi:", "°", "dArcPPhi",
                                                               MainTestObjectController.MainTestObject.GetZone(zone_id).GetShape(shape_id)));
            zone_grid_sv_wp_gb_sp.Children.Add(AddLabelTextBox(true, 2, (Style)this.Resources["OutterGrid"],
                                                               new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), "Radius:", "Ω", "dArcPRadius",
                                                               MainTestObjectController.MainTestObject.GetZone(zone_id).GetShape(shape_id)));
            zone_grid_sv_wp_gb_sp.Children.Add(AddLabelTextBox(true, 3, (Style)this.Resources["OutterGrid"],
                                                               new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), "Start Angle:", "°", "dArcPStartAngle",
                                                               MainTestObjectController.MainTestObject.GetZone(zone_id).GetShape(shape_id)));
            zone_grid_sv_wp_gb_sp.Children.Add(AddLabelTextBox(true, 4, (Style)this.Resources["OutterGrid"],
                                                               new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), "End Angle:", "°", "dArcPEndAngle",
                                                               MainTestObjectController.MainTestObject.GetZone(zone_id).GetShape(shape_id)));

            ComboBox arc_direciton_combobox = new ComboBox
            {
                Items =
                {
                    new ComboBoxItem()
                    {
                        Content = "CCW"
                    },
                    new ComboBoxItem()
                    {
                        Content = "CW"
                    },

                },
                ToolTip = "Switch between Counter-Clockwise/Clockwise"
            };
            // Bound to bArcPDirection, the polar counterpart of bArcDirection.
            zone_grid_sv_wp_gb_sp.Children.Add(AddLabelComboBox(true, 5, (Style)this.Resources["OutterGrid"],
                                                               new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), "Direction:", arc_direciton_combobox,
                                                               "bArcPDirection", MainTestObjectController.MainTestObject.GetZone(zone_id).GetShape(shape_id)));
        }

        /// <summary>
        /// UI for MHO
        /// </summary>
        /// <param name="zone_id"></param>
        /// <param name="shape_id"></param>
        /// <param name="zone_grid_sv_wp_gb_sp"></param>
        private void AddUIMho(int zone_id, int shape_id, StackPanel zone_grid_sv_wp_gb_sp)
        {

            // Mho segments show reach, offset and angle only; no type selector or invert box is
            // added for them.
            zone_grid_sv_wp_gb_sp.Children.Add(AddLabelTextBox(true, 0, (Style)this.Resources["OutterGrid"],
                                                               new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), "Reach:", "Ω",
                                                               "dMhoReach", MainTestObjectController.MainTestObject.GetZone(zone_id).GetShape(shape_id)));
            zone_grid_sv_wp_gb_sp.Children.Add(AddLabelTextBox(true, 1, (Style)this.Resources["OutterGrid"],
                                                               new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), "Offset:", "Ω",
                                                               "dMhoOffset", MainTestObjectController.MainTestObject.GetZone(zone_id).GetShape(shape_id)));
            zone_grid_sv_wp_gb_sp.Children.Add(AddLabelTextBox(true, 2, (Style)this.Resources["OutterGrid"],
                                                               new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), "Angle:", "°",
                                                               "dMhoAngle", MainTestObjectController.MainTestObject.GetZone(zone_id).GetShape(shape_id)));
        }
        #endregion
        #endregion

        #region Helper methods
        /// <summary>
        /// Sub-helper function to add a label-textbox pair in a textbox-oriented settings row
        /// </summary>
        /// <param name="is_row"></param>
        /// <param name="grid_row_or_column_no"></param>
        /// <param name="style_object"></param>
        /// <param name="label_gridlength"></param>
        /// <param name="textbox_gridlength"></param>
        /// <param name="label_text"></param>
        /// <param name="unit_text"></param>
        /// <param name="binding_string"></param>
        /// <param name="binding_path"></param>
        /// <returns></returns>
        private Grid AddLabelTextBox(bool is_row, int grid_row_or_column_no, Style style_object, GridLength label_gridlength
                                                           , GridLength textbox_gridlength, string label_text, string unit_text, string binding_string, object binding_path)
        {
            // Builds a two-column label/text-box unit; is_row picks whether grid_row_or_column_no
            // sets Grid.Row or Grid.Column on the returned grid.
            Grid grid = new Grid()
            {
                ColumnDefinitions =
                        {
                            new ColumnDefinition()
                            {
                                Width = label_gridlength
                            },
                            new ColumnDefinition()
                            {
                                Width = textbox_gridlength
                            }
                        },
                Style = style_object
            };
            if (is_row)
            {
                grid.SetValue(Grid.RowProperty, grid_row_or_column_no);
            }
            else
            {
                grid.SetValue(Grid.ColumnProperty, grid_row_or_column_no);
            }

            Label lb1 = new Label
            {
                Content = new AccessText { Text = label_text }
            };
            lb1.SetValue(Grid.ColumnProperty, 0);
            grid.Children.Add(lb1);

            Border ib1 = new Border
            {
                Style = (Style)this.Resources["InternalBorder"]
            };
            ib1.SetValue(Grid.ColumnProperty, 1);
            grid.Children.Add(ib1);

            // The inner grid gives the text box the star column and the unit label an auto column,
            // so the unit stays at the right edge.
            Grid ig1 = new Grid()
            {
                ColumnDefinitions =
                                {
                                    new ColumnDefinition()
                                    {
                                        Width = new GridLength(1, GridUnitType.Star)
                                    },
                                    new ColumnDefinition()
                                    {
                                        Width = new GridLength(0, GridUnitType.Auto)
                                    }
                                }
            };
            ib1.Child = ig1;

            // The placeholder text is replaced by the bound value once SetBinding runs.
            TextBox tb11 = new TextBox
            {
                Text = "Test"
            };
            tb11.SetValue(Grid.ColumnProperty, 0);
            Label lb11 = new Label
            {
                Content = unit_text
            };
            lb11.SetValue(Grid.ColumnProperty, 1);

            ig1.Children.Add(tb11);
            ig1.Children.Add(lb11);

            // Binds through the TextBox overload, which also adds the LostFocus and Return
            // handlers that commit the value and redraw.
            SetBinding(tb11, binding_string, binding_path);

            return grid;
        }

        /// <summary>
        /// Sub-helper function to add a label-combobox pair in a combobox-oriented settings row
        /// </summary>
        /// <param name="is_row"></param>
        /// <param name="grid_row_or_column_no"></param>
        /// <param name="style_object"></param>
        /// <param name="label_gridlength"></param>
        /// <param name="combobox_gridlength"></param>
        /// <param name="label_text"></param>
        /// <param name="combobox"></param>
        /// <param name="binding_string"></param>
        /// <param name="binding_path"></param>
        /// <returns></returns>
        private Grid AddLabelComboBox(bool is_row, int grid_row_or_column_no, Style style_object, GridLength label_gridlength
                                                           , GridLength combobox_gridlength, string label_text, ComboBox combobox, string binding_string, object binding_path)
        {
            // Same layout as AddLabelTextBox, but places a caller-built ComboBox in the second
            // column.
            Grid grid = new Grid()
            {
                ColumnDefinitions =
                        {
                            new ColumnDefinition()
                            {
                                Width = label_gridlength
                            },
                            new ColumnDefinition()
                            {
                                Width = combobox_gridlength
                            }
                        },
                Style = style_object
            };
            if (is_row)
            {
                grid.SetValue(Grid.RowProperty, grid_row_or_column_no);
            }
            else
            {
                grid.SetValue(Grid.ColumnProperty, grid_row_or_column_no);
            }

            Label lb1 = new Label
            {
                Content = new AccessText { Text = label_text }
            };
            lb1.SetValue(Grid.ColumnProperty, 0);
            grid.Children.Add(lb1);

            combobox.SetValue(Grid.ColumnProperty, 1);
            grid.Children.Add(combobox);

            // Goes through the ComboBox overload: SelectedIndex is bound to the named property and
            // a selection change redraws.
            SetBinding(combobox, binding_string, binding_path);

            return grid;
        }
        #endregion

        #region UI event handlers
        /// <summary>
        /// Add a new tab (zone/settings group) event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddNewTabButtonClickEvent(object sender, RoutedEventArgs e)
        {
            // Adds an ordinary zone with a default line; when the limit is reached only the
            // warning appears.
            AddZone(false, false);
        }

        /// <summary>
        /// Add a new Mho tab (zone/settings group) event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddNewMhoTabButtonClickEvent(object sender, RoutedEventArgs e)
        {
            // Adds a mho zone with one default mho segment.
            AddZone(false, true);
        }

        /// <summary>
        /// Close a tab (zone/settings group) event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseTabButtonClickEvent(object sender, RoutedEventArgs e)
        {
            // The zone id comes from the clicked button, not from the selected tab, so closing a
            // background tab removes that tab's zone.
            int zone_id = Convert.ToInt32((sender as MyButton).ZoneID);
            DeleteZone(zone_id);
        }

        /// <summary>
        /// duplicate a tab (zone/settings group) event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DuplicateTabButtonClickEvent(object sender, RoutedEventArgs e)
        {
            // Copies the zone whose header button was clicked and selects the copy.
            int zone_id = Convert.ToInt32((sender as MyButton).ZoneID);
            DuplicateZone(zone_id);
        }

        /// <summary>
        /// Add a new shape (line, arc, trapezoid, etc, with cartesian/polar formats) event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddNewShapeButtonClickEvent(object sender, RoutedEventArgs e)
        {
            int zone_id = Convert.ToInt32((sender as MyButton).ZoneID);
            WrapPanel zone_grid_sv_wp = (sender as MyButton).ShapeParent as WrapPanel;

            // Always non-mho, because the add button exists only in non-mho zones; the redraw
            // follows the new default line.
            AddShape(zone_id, zone_grid_sv_wp, false);
            Draw();
        }


        /// <summary>
        /// Delete an exisitng a shape (swiped line, arc, trapezoid, etc, with cartesian/polar formats) event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseShapeButtonClickEvent(object sender, RoutedEventArgs e)
        {
            int zone_id = Convert.ToInt32((sender as MyButton).ZoneID);
            int shape_id = Convert.ToInt32((sender as MyButton).ShapeID);
            WrapPanel zone_grid_sv_wp = (sender as MyButton).ShapeParent as WrapPanel;
            // Deleting the last shape of a zone adds a default line before the redraw.
            DeleteShape(zone_id, shape_id, zone_grid_sv_wp);
            Draw();
        }


        /// <summary>
        /// Change the window's chart canvas size event handler, the size will keep looping among 3 different sizes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CavasMouseDoubleClickEvent(object sender, MouseButtonEventArgs e)
        {
            // Attached to MouseDown, so this filter keeps single clicks and other buttons from
            // zooming.
            if (e.ChangedButton == MouseButton.Left
                  && e.ClickCount == 2)
            {
                int temp_canvas_size_id = CavasSizeIdx;
                // Cycles 0 → 1 → 2 → 0 over the three sizes.
                CavasSizeIdx = (CavasSizeIdx + 1) % CavasSize.Length;
                // From 230 to 345 the delta is 115; wrapping from 460 back to 230 gives -230, so
                // the window shrinks back.
                int delta = (CavasSize[CavasSizeIdx] - CavasSize[temp_canvas_size_id]);
                // The window grows by the same amount as the canvas so the surrounding layout
                // keeps its space.
                this.Width += delta;
                this.Height += delta;

                // The old chart was sized for the previous canvas, so a new one is built before
                // redrawing.
                InitializeNewChart();
                Draw();
            }
        }

        /// <summary>
        /// Invoke the drawing event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DrawButtonClickEvent(object sender, RoutedEventArgs e)
        {
            // Lets the user force a redraw; it is still skipped while a loading lock is set.
            Draw();
        }

        /// <summary>
        /// Handler to trigger the need of pressing "ENTER" button whenever you input a new numeric data through textbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTextBoxKeyPressedEvent(object sender, KeyEventArgs e)
        {
            // The text bindings update only on LostFocus, so Return pushes the text to the model
            // at once and then redraws.
            if (e.Key == Key.Return)
            {
                TextBox tb = (TextBox)sender;
                // Null for a text box without a Text binding, in which case only the redraw
                // happens.
                BindingExpression be = BindingOperations.GetBindingExpression(tb, TextBox.TextProperty);
                if (be != null)
                    be.UpdateSource();
                Draw();
            }
        }

        /// <summary>
        /// A wrapper function to call Chart drawer whenever an fixed element UI gets changed (Not viable for dynamic-adding UI components)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPropertyChangedEvent(object sender, RoutedEventArgs e)
        {
            // Attached as the LostFocus handler by the TextBox overload of SetBinding, so it runs
            // after the binding has written the model.
            Draw();
        }

        /// <summary>
        /// A wrapper function to call Chart drawer whenever an entered textbox is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnChangedEvent(object sender, RoutedEventArgs e)
        {
            // Used by the ComboBox and CheckBox overloads, so selections and clicks redraw
            // straight away.
            Draw();
        }

        /// <summary>
        /// A wrapper function to call Chart drawer whenever an dynamically-added UI component is changed (Need to update previously added handler)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnChangeShapeEvent(object sender, SelectionChangedEventArgs e)
        {
            // All ids and references come from the combo itself, set when AddShapeUI built it.
            int zone_id = Convert.ToInt32((sender as MyComboBox).ZoneID);
            int shape_id = Convert.ToInt32((sender as MyComboBox).ShapeID);
            WrapPanel zone_grid_sv_wp = (sender as MyComboBox).ShapeParent as WrapPanel;
            GroupBox zone_grid_sv_wp_gb = (sender as MyComboBox).Object as GroupBox;
            // Found before the swap so that the rebuilt box can take the same position; -1 means
            // the old box is no longer in the panel.
            int index = zone_grid_sv_wp.Children.IndexOf(zone_grid_sv_wp_gb);

            // Rebuilt from the model, whose eType already holds the new selection; false is passed
            // because only non-mho zones show this selector.
            GroupBox new_zone_grid_sv_wp_gb = AddShapeUI(zone_id, shape_id, zone_grid_sv_wp, false);
            // Shapes is updated even when the old box is not found, so later deletes target the
            // new box.
            Shapes[zone_id][shape_id] = new_zone_grid_sv_wp_gb;

            if (index != -1)
            {
                zone_grid_sv_wp.Children.Remove(zone_grid_sv_wp_gb);
                zone_grid_sv_wp.Children.Insert(index, new_zone_grid_sv_wp_gb);
            }
            Draw();
        }


        /// <summary>
        /// A wrapper function to call Chart drawer whenever an dynamically-added UI component is changed (Need to update previously added handler)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnChangeFaultTypeEvent(object sender, RoutedEventArgs e)
        {
            int zone_id_int = Convert.ToInt32((sender as MyComboBox).ZoneID);
            int index_int = (sender as MyComboBox).SelectedIndex;
            // PreviousFaultLoop is the last accepted loop value for this zone and is what a
            // rejected change reverts to.
            int prev_index_int = MainTestObjectController.MainTestObject.GetZone(zone_id_int).PreviousFaultLoop;

            // Also stops the recursion: the revert below sets SelectedIndex back to
            // PreviousFaultLoop, which raises this handler again and returns here.
            if (index_int == prev_index_int)
            {
                return;
            }

            // The model decides whether moving from the previous loop to the new one stays within
            // the zone limit; for example, a switch refused because the target category is full
            // leaves FaultLoop unchanged.
            if (MainTestObjectController.MainTestObject.ChangeFaultloop((eFaultLoops)index_int, (eFaultLoops)prev_index_int))
            {
                // Change succeeded
                MainTestObjectController.MainTestObject.GetZone(zone_id_int).FaultLoop = index_int;
                // Recorded as the new baseline for the next change and for any later revert.
                MainTestObjectController.MainTestObject.GetZone(zone_id_int).PreviousFaultLoop = (sender as MyComboBox).SelectedIndex;

                Draw();
            }
            else
            {
                // Change failed - revert the value
                ShowWarningWhenReachZoneLimit();
                // As the the change failed we will revert the value

                (sender as MyComboBox).SelectedIndex = MainTestObjectController.MainTestObject.GetZone(zone_id_int).PreviousFaultLoop;
                // Ensure that the value does not change on other properties.
                MainTestObjectController.MainTestObject.GetZone(zone_id_int).FaultLoop = MainTestObjectController.MainTestObject.GetZone(zone_id_int).PreviousFaultLoop;

                // Do not redraw as the change did not succeed
            }
        }

        /// <summary>
        /// Handler for a change of the grounding factor setting.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnChangeGroundingFactorEvent(object sender, RoutedEventArgs e)
        {
            // Only the pair of input grids that matches the selected factor stays visible; for
            // example, KL shows the two dKL grids and collapses the RERL/XEXL and Z0/Z1 pairs.
            eGroundingFactors factor = (eGroundingFactors)GroundingFactors.SelectedIndex;
            dKL_Mag_Grid.Visibility = dKL_Angle_Grid.Visibility = (factor == eGroundingFactors.KL) ? Visibility.Visible : Visibility.Collapsed;
            dRERL_Grid.Visibility = dXEXL_Grid.Visibility = (factor == eGroundingFactors.RERL_XEXL) ? Visibility.Visible : Visibility.Collapsed;
            dZ0Z1_Mag_Grid.Visibility = dZ0Z1_Angle_Grid.Visibility = (factor == eGroundingFactors.Z0Z1) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// A wrapper function to call Chart drawer  whenever an ListBox gets changed
        /// To which is very different from combobox, listbox will not trigger SelectionChanged when changed from code behind
        /// Therefore, we do not need to assure only one single event to be attached to the listbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSelectionChanged(object sender, RoutedEventArgs e)
        {
            // Only calls Draw; the remarks above explain why no extra guard against repeated
            // events is needed.
            Draw();
        }

        /// <summary>
        /// Handler of when user wants to change the current active tab (zone/settings group).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTabControlSelectionChanged(object sender, RoutedEventArgs e)
        {
            // The index is -1 when no tab is selected, for example while the tab list is cleared,
            // and then only the draw step runs.
            int selected_index = Convert.ToInt32((sender as TabControl).SelectedIndex);
            if (selected_index != -1)
            {
                TabItem selected_tab = ZoneTabs.Items.GetItemAt(selected_index) as TabItem;
                // Reverse lookup in Zones; if no entry matches, FirstOrDefault returns the default
                // pair and zone id 0 is used.
                int zone_id_actuall = Zones.FirstOrDefault(x => x.Value == selected_tab).Key;
                MainTestObjectController.MainTestObject.ActiveZone = zone_id_actuall;

                // Both default to 0 so that a failed lookup below leaves the fault category at 0.
                int faultcatint = 0;
                int currentFaultCat = 0;
                try
                {
                    faultcatint = MainTestObjectController.MainTestObject.GetZone(zone_id_actuall).FaultLoop;
                    // Converts the zone's fault loop to its category through _BASE.FaultLoopToCat;
                    // a missing zone or key falls into the empty catch.
                    currentFaultCat = (int)_BASE.FaultLoopToCat[(eFaultLoops)faultcatint];
                }
                catch
                { }
                // FaultCat is bound to the fault category selector, so switching tabs also updates
                // that selector.
                MainTestObjectController.MainTestObject.FaultCat = currentFaultCat;
            }
            try
            {
                // The same lock check as in Draw, made here so that the loading indicator is not
                // shown while the window or a file is being built.
                if(!LoadingFileLock && !LoadingAppLock)
                    Draw();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Handler for a combobox selection change.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        #endregion

        #region App UI event handlers


        /// <summary>
        /// Implementation of the logic to enable/disable the new menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileNewCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // New is always available.
            e.CanExecute = true;
        }

        /// <summary>
        /// Implementation of the New command execution
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileNewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Yes saves and then resets, No resets without saving, and Cancel or closing the box
            // leaves everything as it is.
            MessageBoxResult mbr = MessageBox.Show("Do you want to save the current progress?", "Confirm Creating New MCE File?",
                   MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            if (mbr == MessageBoxResult.Yes)
            {
                MainFileController.SaveFileOrToAFile();
                // Clears the save path, so the new document is not tied to the file just saved.
                InitializeNew(false, true);
            }
            else if (mbr == MessageBoxResult.No)
            {
                InitializeNew(false, true);
            }
        }

        /// <summary>
        /// Implementation of the logic to enable/disable the open menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileOpenCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // Open is always available.
            e.CanExecute = true;
        }

        /// <summary>
        /// Implementation of the open command execution
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileOpenExecuted(object sender, RoutedEventArgs e)
        {
            // Same three-way choice as New; OpenFromFile keeps the current document if no file is
            // opened.
            MessageBoxResult mbr = MessageBox.Show("Do you want to save the current progress?", "Confirm Opening Another MCE File?",
                  MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            if (mbr == MessageBoxResult.Yes)
            {
                MainFileController.SaveFileOrToAFile();
                OpenFromFile();
            }
            else if (mbr == MessageBoxResult.No)
            {
                OpenFromFile();
            }
        }

        /// <summary>
        /// Implementation of the logic to enable/disable the save command
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileSaveCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // Save is always available.
            e.CanExecute = true;
        }

        /// <summary>
        /// Implementation of the save command execution
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileSaveExecuted(object sender, RoutedEventArgs e)
        {
            // SaveFileOrToAFile is given no path by this window; FileSavePath was set or cleared
            // earlier by InitializeNew.
            MainFileController.SaveFileOrToAFile();
        }


        /// <summary>
        /// Implementation of the logic to enable/disable the save as command
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileSaveAsCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // Save As is always available.
            e.CanExecute = true;
        }

        /// <summary>
        /// Implementation of the logic to execute the save as command
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileSaveAsExecuted(object sender, RoutedEventArgs e)
        {
            // SaveToAFile is called directly, skipping the branch that SaveFileOrToAFile takes.
            MainFileController.SaveToAFile();
        }

        /// <summary>
        /// Logic implementation of clicking "Exit Menu" in the left, top corner
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileExitClickEvent(object sender, RoutedEventArgs e)
        {
            // Closing the main window goes through OnClosing, so the save prompt appears from this
            // menu too.
            Application.Current.MainWindow.Close();
        }

        /// <summary>
        /// Logic implementation of getting a Help document
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HelpViewHelpClickEvent(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("This function is not implemented yet :(", "Not Implemented!");
        }

        /// <summary>
        /// Logic implementation of clicking "About" in the left top corner
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HelpAboutClickEvent(object sender, RoutedEventArgs e)
        {
            // Owner is set so the About dialog stays over this window while it is open as a modal.
            AboutWindow w = new AboutWindow
            {
                Owner = this
            };
            w.ShowDialog();
        }
        #endregion

        #region handy setter methods
        /// <summary>
        /// Helper method for setting text-only textbox with on-the-fly binding
        /// </summary>
        /// <param name="element"></param>
        /// <param name="propertyName"></param>
        /// <param name="source"></param>
        private void SetBinding(TextBox element, string propertyName, object source)
        {
            // TwoWay with LostFocus updates: typing alone does not change the model until focus
            // leaves or OnTextBoxKeyPressedEvent forces UpdateSource on Return.
            element.SetBinding(TextBox.TextProperty, new Binding
            {
                Path = new PropertyPath(propertyName),
                Source = source,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
            });

            // Each call adds new handlers; binding the same text box twice makes one change start
            // two draw passes.
            element.AddHandler(UIElement.LostFocusEvent, new RoutedEventHandler(OnPropertyChangedEvent));
            element.AddHandler(UIElement.KeyDownEvent, new KeyEventHandler(OnTextBoxKeyPressedEvent));
        }

        /// <summary>
        /// Helper method for setting combobox with on-the-fly binding
        /// </summary>
        /// <param name="element"></param>
        /// <param name="propertyName"></param>
        /// <param name="source"></param>
        private void SetBinding(ComboBox element, string propertyName, object source)
        {
            // No Mode is given, so the binding uses the default mode of SelectedIndex.
            element.SetBinding(Selector.SelectedIndexProperty, new Binding
            {
                Path = new PropertyPath(propertyName),
                Source = source,
            });
            // Attached as a routed SelectionChanged handler, so every selection change, including
            // one made by the binding after setup, starts a redraw.
            element.AddHandler(Selector.SelectionChangedEvent, new RoutedEventHandler(OnChangedEvent));
        }

        /// <summary>
        /// Helper method for setting checkbox with on-the-fly binding
        /// </summary>
        /// <param name="element"></param>
        /// <param name="propertyName"></param>
        /// <param name="source"></param>
        private void SetBinding(CheckBox element, string propertyName, object source)
        {
            // Binds IsChecked; the Click handler below redraws after a user toggle.
            element.SetBinding(ToggleButton.IsCheckedProperty, new Binding { Path = new PropertyPath(propertyName), Source = source });
            element.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnChangedEvent));
        }
        #endregion

        /// <summary>
        /// Handler when clicking "Close" button in the right top corner
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Yes saves and then shuts the application down, No shuts down without saving, and any
            // other answer cancels the close.
            MessageBoxResult mbr = MessageBox.Show("You're exiting Dalleno Characteristic Editor,\nDo you want to save the current progress?", "Confirm Exiting Dalleno Characteristic Editor",
                                                    MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            if (mbr == MessageBoxResult.Yes)
            {
                MainFileController.SaveFileOrToAFile();
                // Shutdown is called explicitly rather than letting the close continue on its own.
                Application.Current.Shutdown();
            }
            else if (mbr == MessageBoxResult.No)
            {
                Application.Current.Shutdown();
            }
            else
            {
                // Cancelling keeps the window open with every zone unchanged.
                e.Cancel = true;
            }
        }
    }
}
