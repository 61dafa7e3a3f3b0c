/*
 * Drives one spinning reel of the slot machine on a pool-thread timer. The constructor cuts each
 * strip into cells and crops the starting window, and the caller starts SlotMachineTimer. Each 30
 * ms tick advances the position under tickLock and reports pixel offsets through
 * SlotMachineUpdateEventHandler. A stop check lands the chosen symbol in the middle before raising
 * the stop handler, and ResetTicker halts a spin early and clears the time count.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RenviLix
{
    /// <summary>
    /// One reel of the slot machine. The strips hold the symbols 1 to image_count top down, then
    /// symbols 1 to 3 again, so a window three cells high never runs off the strip. While its
    /// timer runs the reel scrolls a quarter cell per tick; once Max_excution_time has passed it
    /// stops with Slot_Result in the middle cell and raises SlotMachineStopEventHandler.
    /// </summary>
    public class SlotFrame : INotifyPropertyChanged
    {
        public class SlotMachineUpdateArgs : EventArgs
        {
            /// <summary>Pixel offsets of the three-cell window in each strip; -1 = no change.</summary>
            public int UI_Position = -1;
            public int Matrix_Position = -1;
        }

        private const int image_count = 6;
        private const int tick_interval = 30;
        /// <summary>
        /// Shared by all reels; the interlocked increment gives each reel a distinct frame_id,
        /// counting up from 1.
        /// </summary>
        private static int frame_count = 0;
        private readonly object tickLock = new object();
        private int quarter;
        /// <summary>
        /// Time is counted in 30 ms ticks, not read from the clock.
        /// </summary>
        private int elapsed;

        public EventHandler SlotMachineStopEventHandler;
        public EventHandler SlotMachineUpdateEventHandler;
        public System.Timers.Timer SlotMachineTimer = new System.Timers.Timer(tick_interval);
        public int frame_id;
        public int Slot_Result = 1;
        public int Max_excution_time;
        public int showImage_width;
        public int showImage_height;
        public int showImage_Matrix_width;
        public int showImage_Matrix_height;

        public SlotFrame(BitmapImage strip, BitmapImage stripMatrix, int timeMs)
        {
            frame_id = Interlocked.Increment(ref frame_count);
            Max_excution_time = timeMs;
            showImage_width = strip.PixelWidth;
            // Strip height divided over nine cells, never below 1; a 900 px strip gives 100 px
            // cells.
            showImage_height = Math.Max(strip.PixelHeight / (image_count + 3), 1);
            showImage_Matrix_width = stripMatrix.PixelWidth;
            showImage_Matrix_height = Math.Max(stripMatrix.PixelHeight / (image_count + 3), 1);
            // Starts on the top three cells (symbols 1, 2, 3, with 2 in the middle). The matrix
            // image below shows only the single cell at index 1, which also holds symbol 2.
            SlotImage = new CroppedBitmap(strip, new Int32Rect(0, 0, showImage_width, showImage_height * 3));
            SlotImage_Matrix = new CroppedBitmap(stripMatrix, new Int32Rect(0, showImage_Matrix_height, showImage_Matrix_width, showImage_Matrix_height));
            SlotMachineTimer.Elapsed += SlotMachineTicker;
        }

        private void SlotMachineTicker(object sender, System.Timers.ElapsedEventArgs e)
        {
            bool isStop = false;
            SlotMachineUpdateArgs args = new SlotMachineUpdateArgs();
            lock (tickLock)
            {
                // A tick already queued when Stop ran returns here without moving the reel.
                if (!SlotMachineTimer.Enabled)
                    return;
                elapsed += tick_interval;
                // Wraps at 24 quarters, which is one full pass over the six symbols.
                quarter = (quarter + 1) % (image_count * 4);
                // The middle cell shows symbol r when the window starts at cell r - 2 (wrapped).
                if (elapsed >= Max_excution_time && quarter == (Slot_Result + image_count - 2) % image_count * 4)
                {
                    // The stop happens only on a whole-cell quarter, so a reel can run past
                    // Max_excution_time by up to 24 ticks (720 ms). For Slot_Result 1: (1 + 6 - 2)
                    // % 6 * 4 = 20, so the window starts at cell 5 and shows 6, 1, 2.
                    SlotMachineTimer.Stop();
                    elapsed = 0;
                    isStop = true;
                }
                // Integer pixel offset; with 100 px cells, quarter 20 gives 500.
                args.UI_Position = quarter * showImage_height / 4;
                args.Matrix_Position = quarter * showImage_Matrix_height / 4;
            }
            // Handlers run on the timer's pool thread after the lock is released, so the
            // subscriber must marshal any UI work.
            SlotMachineUpdateEventHandler?.Invoke(this, args);
            if (isStop)
                SlotMachineStopEventHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Keeps quarter, so the next spin resumes from the current position.
        /// </summary>
        public void ResetTicker()
        {
            lock (tickLock)
            {
                SlotMachineTimer.Stop();
                elapsed = 0;
            }
        }

        private ImageSource _SlotImage;
        public ImageSource SlotImage
        {
            get { return _SlotImage; }
            set { _SlotImage = value; OnPropertyChanged("SlotImage"); }
        }

        private ImageSource _SlotImage_Matrix;
        public ImageSource SlotImage_Matrix
        {
            get { return _SlotImage_Matrix; }
            set { _SlotImage_Matrix = value; OnPropertyChanged("SlotImage_Matrix"); }
        }

        private double _SlotImage_Width;
        public double SlotImage_Width
        {
            get { return _SlotImage_Width; }
            set { _SlotImage_Width = value; OnPropertyChanged("SlotImage_Width"); }
        }

        private double _SlotImage_Height;
        public double SlotImage_Height
        {
            get { return _SlotImage_Height; }
            set { _SlotImage_Height = value; OnPropertyChanged("SlotImage_Height"); }
        }

        private Thickness _SlotImage_Thickness;
        public Thickness SlotImage_Thickness
        {
            get { return _SlotImage_Thickness; }
            set { _SlotImage_Thickness = value; OnPropertyChanged("SlotImage_Thickness"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
