#region Using Statements
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

/// <summary>
/// Resolution helper class to manage different output resolutions for the game
///
/// It uses the concept of a virtualscreen. This being the real resolution that is 
/// is being used during the game.
/// </summary>
///

namespace LanneRia
{
    /// <summary>
    /// Maps the fixed virtual picture (448x252 by default, exactly 16:9) onto the real back buffer.
    /// All state is static, so Init must run before any other call uses Device.
    /// </summary>
    static class Resolution
    {

        private static GraphicsDeviceManager Device = null;

        private static int Width = 1280;
        private static int Height = 720;

        private static int WidthWindowed;       // width of screen when game is in windowed mode
        private static int HeightWindowed;

        // The virtual resolution the game has been configured for
        private static int VirtualWidth = 448;
        private static int VirtualHeight = 252;

        // Is the screen full screen or windowed mode
        private static bool FullScreen = false;

        /// <summary>
        /// Set whenever the size or viewport changes. getTransformationMatrix rebuilds ScreenMatrix
        /// only while this is true.
        /// </summary>
        private static bool DirtyMatrix = true;

        private static Matrix ScreenMatrix;


        public static bool BorderlessWindow;


        // Get the current width of the screen
        public static int getWidth { get { return Width; } }

        // Get the current height of the screen
        public static int getHeight { get { return Height; } }

        // Get the current width of windowed screen
        public static int getWidthWindowed { get { return WidthWindowed; } }

        // Get the current height of windowed screen
        public static int getHeightWindowed { get { return HeightWindowed; } }

        // Get the height of the screen the game is designed for
        public static int getVirtualHeight { get { return VirtualHeight; } }

        // Get the width of the screen the game is designed for
        public static int getVirtualWidth { get { return VirtualWidth; } }

        private static GraphicsDeviceManager graphics;

        // Get the virtual Width and Height of the screen returned as a vector2
        private static Vector2 getVirtualWidthHeight { get { return new Vector2(VirtualWidth, VirtualHeight); } }

        /// <summary>
        /// Diagonal of the virtual screen, e.g. about 514 for 448x252. It stays 0 until
        /// SetVirtualResolution runs.
        /// </summary>
        public static float VirtualLength;

        // Initalize the Resolution code.
        public static void Init(ref GraphicsDeviceManager device)
        {
            graphics = device;
            // Starts from the desktop size. FullScreen is still false here, so this opens a window
            // as large as the desktop.
            Width = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
            Height = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;

            Device = device;

            DirtyMatrix = true;

            

            ApplyResolutionSettings();

            // Must follow ApplyResolutionSettings so the camera reads the back buffer that was
            // just applied.
            Camera.Init(ref graphics);
        }

        // Get the Transformation Matrix needed to scale the from
        // virtual resolution to the real screen resolution
        public static Matrix getTransformationMatrix()
        {
            if (DirtyMatrix)
                RecreateScaleMatrix();

            return ScreenMatrix;
        }

        public static Vector2 getVirtualScreenSize()
        {
            return new Vector2(VirtualWidth, VirtualHeight);
        }

        public static bool getFullScreen { get { return FullScreen; } }
        /// <summary>
        /// Only stores the size. Nothing is applied until SetResolution is called with fullScreen
        /// false.
        /// </summary>
        public static void SetupWindowed(int w, int h)
        {
            WidthWindowed = w;
            HeightWindowed = h;
        }

        // Sets the device to a new resolution
        public static void SetResolution(
                int width, // the width of the resolution in pixels
                int height, // the height of the resolution in pixels
                bool fullScreen // Fullscreen or windowed. True = Fullscreen, false=windowed
                )
        {
            
            FullScreen = fullScreen;

            if (!FullScreen)
            {
                Width = WidthWindowed = width;
                Height = HeightWindowed = height;
            }
            else //use desktop info in case the supplied width/height is 0
            {
                // The width and height arguments are ignored in this branch.
                Width = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
                Height = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
            }

            DirtyMatrix = true;

            ApplyResolutionSettings();



            Camera.Init(ref graphics);


        }

        /// <summary>
        /// Changing zoom has no effect until something sets DirtyMatrix and the matrix is rebuilt.
        /// </summary>
        public static float zoom = 1f;
        

        


        // Width: The width of the game in pixels when designed
        // Height: The height of the game in pixels when designed
        public static void SetVirtualResolution(int Width, int Height)
        {
            VirtualWidth = Width;
            VirtualHeight = Height;
            DirtyMatrix = true;
            VirtualLength = getVirtualScreenSize().Length();
        }

        private static void ApplyResolutionSettings()
        {
            // If we aren't using a full screen mode, the height and width of the window can
            // be set to anything equal to or smaller than the actual screen size.
            if (!FullScreen)
            {
                Device.PreferredBackBufferWidth = Width;
                Device.PreferredBackBufferHeight = Height;
                Device.IsFullScreen = FullScreen;
                Device.ApplyChanges();
            }
            else
            {
                // If we are using full screen mode, we should check to make sure that the display
                // adapter can handle the video mode we are trying to set. To do this, we will
                // iterate through the display modes supported by the adapter and check them against
                // the mode we want to set.
                Width = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
                Height = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;

                // The back buffer is changed only when the desktop mode is in the supported list.
                // Otherwise nothing is applied, and Width/Height below take the previous preferred
                // back buffer size.
                foreach (DisplayMode dm in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
                {
                    // Check the width and height of each mode against the passed values
                    if ((dm.Width == Width) && (dm.Height == Height))
                    {
                        // The mode is supported, so set the buffer formats and apply changes
                        Device.PreferredBackBufferWidth = Width;
                        Device.PreferredBackBufferHeight = Height;
                        Device.IsFullScreen = FullScreen;
                        Device.ApplyChanges();
                    }


                }
            }



            DirtyMatrix = true;

            // Store your backbuffer values to create a matrix the scales from virtual to
            // real resolution
            Width = Device.PreferredBackBufferWidth;
            Height = Device.PreferredBackBufferHeight;
        }

        #region Viewport Scale Portion

        // Allows for non black bars rendering when changing aspect ratio of the virtual screen.
        public static void BeginDraw()
        {
            // this will make sure we are using the entire window for rendering
            FullViewport();
            // Order matters: the full-size viewport first covers the whole back buffer, then
            // ResetViewport narrows it to the centred area with the virtual aspect ratio.
            ResetViewport();
        }

        // Create the shader Matrix used to scale from virtual to
        // real resolutions
        static void RecreateScaleMatrix()
        {
            DirtyMatrix = false;

            // Both axes use the width ratio, which gives a uniform scale. This fits because
            // ResetViewport already gave the viewport the virtual aspect ratio. E.g. a 1920-wide
            // viewport over 448 virtual pixels at zoom 1 gives 4.2857.
            ScreenMatrix = Matrix.CreateScale(
                (float)Device.GraphicsDevice.Viewport.Width / VirtualWidth * zoom,
                (float)Device.GraphicsDevice.Viewport.Width / VirtualWidth * zoom, 1
                );
        }

        // Make the viewport the size of the back buffer
        public static void FullViewport()
        {
            var vp = new Viewport();
            vp.X = vp.Y = 0;
            vp.Width = Width;
            vp.Height = Height;
            Device.GraphicsDevice.Viewport = vp;
        }

        // get the aspect ratio of the virtual resolution
        public static float getVirtualAspectRatio()
        {
            return (float)VirtualWidth / (float)VirtualHeight;
        }

        // get the aspect ratio of the current window size
        public static float getRealAspectRatio()
        {
            if (FullScreen)
            {
                return (float)GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width
                    / (float)GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
            }
            else
            {
                return (float)Width / (float)Height;
            }
        }

        // Sets the viewport of the game to best handle different 
        // window sizes.
        public static void ResetViewport()
        {
            float targetAspectRatio = getVirtualAspectRatio();
            // figure out the largest area that fits in this resolution at the desired aspect ratio
            int width = Device.PreferredBackBufferWidth;
            // Tries the full width first and rounds to the nearest pixel. E.g. a 1920x1200 back
            // buffer gives height 1080, letterboxed with Y = 60.
            int height = (int)(width / targetAspectRatio + .5f);
            bool changed = false;
            // The fitted area is too tall for the buffer, so fit the height instead. E.g.
            // 2560x1080 gives width 1920 and X = 320.
            if (height > Device.PreferredBackBufferHeight)
            {
                height = Device.PreferredBackBufferHeight;
                // PillarBox
                width = (int)(height * targetAspectRatio + .5f);
                changed = true;
            }

            // set up the new viewport centered in the backbuffer
            Viewport viewport = new Viewport();

            viewport.X = (Device.PreferredBackBufferWidth / 2) - (width / 2);
            viewport.Y = (Device.PreferredBackBufferHeight / 2) - (height / 2);
            viewport.Width = width;
            viewport.Height = height;
            viewport.MinDepth = 0;
            viewport.MaxDepth = 1;

            if (changed)
            {
                DirtyMatrix = true;
            }

            Device.GraphicsDevice.Viewport = viewport;
        }

        #endregion

    }
}
