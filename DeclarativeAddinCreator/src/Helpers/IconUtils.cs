/*
 * Creates a named DTE command for an action type, places its button on a command bar at a given
 * position, applies grouping and style, and registers the action in AddinRegistry. It also turns
 * an image file into a 16x16 button picture. Images and icons are loaded into a Bitmap, and the
 * background is guessed from the corner pixels. That background is replaced by the menu colour,
 * which is passed in as the transparent key. The result is converted to a COM picture through
 * ImageConverter.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using stdole;
using Microsoft.VisualStudio.CommandBars;
using System.IO;

namespace DeclarativeAddinCreator.Helpers
{    
    public class IconUtils
    {
        /// <summary>
        /// Passed to PrepareImage as the transparent key for every button picture.
        /// </summary>
        private static Color VS_MENUCOLOR = Color.FromArgb(236, 233, 216);

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SHGetFileInfo(
            string pszPath,
            int dwFileAttributes,
            ref SHFILEINFO psfi,
            int cbFileInfo,
            int uFlags);

        /// <summary>
        /// Sequential layout with fixed-size character arrays mirrors the native structure, so
        /// Marshal.SizeOf gives the size the shell call expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public int dwAttributes;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public char[] szDisplayName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
            public char[] szTypeName;
        }

        [DllImport("oleaut32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern int OleLoadPictureFile(
            [MarshalAs(UnmanagedType.Struct)] object fileName,
            [MarshalAs(UnmanagedType.IDispatch)] ref object iPictureDisp);
        

        /// <summary>
        /// Creates for the button a name, a text, description and related actionplus icons
        /// </summary>
        /// <param name="commandBar"></param>
        /// <param name="name"></param>
        /// <param name="buttonText"></param>
        /// <param name="buttonDescription"></param>
        /// <param name="iconFile"></param>
        public static void AddCommandActionWithicon(Microsoft.VisualStudio.CommandBars.CommandBar commandBar, string name, string buttonText, string buttonDescription, string iconFile, Type addinActionType, AddinCreatorContext context, int location, ButtonVisuals visuals)
        {
            object[] commandObj = null;
            EnvDTE.Command newCommand = null;
            // Removes any command left under the same full name; the lookup throws when none
            // exists, and the empty catch treats that as nothing to delete.
            try
            {
                const string IxrotraConnectNS = "DorraNia.AttachToLazy.Connect";
                string commandName = String.Format("{0}.{1}", IxrotraConnectNS, name);
                newCommand = context.ApplicationObject.Commands.Item(commandName, 0);
                newCommand.Delete();
            }
            catch { }
            // The command is registered as supported and enabled, with picture-and-text style.
            newCommand = context.Commands.AddNamedCommand2
                (
                context.AddInInstance,
                name,
                buttonText,
                buttonDescription,
                true,                    //senabled
                59,                 //bridgeicon
                ref commandObj,
                (int)(EnvDTE.vsCommandStatus.vsCommandStatusSupported | EnvDTE.vsCommandStatus.vsCommandStatusEnabled),
                (int)EnvDTE80.vsCommandStyle.vsCommandStylePictAndText,
                EnvDTE80.vsCommandControlType.vsCommandControlTypeButton);
            // Inserts the command's control into the given bar at the 1-based position chosen by
            // the reflector.
            CommandBarButton newButton = (CommandBarButton)newCommand.AddControl(commandBar, location);
            // Only StartsNewGroup draws a separator before this button; IconAndCaption
            // additionally switches the style so both the picture and the caption show.
            newButton.BeginGroup = visuals == ButtonVisuals.StartsNewGroup;
            if (visuals == ButtonVisuals.IconAndCaption)
                newButton.Style = MsoButtonStyle.msoButtonIconAndCaption;
            SetControlPicture(newButton, iconFile);

            // The action is keyed by the command's full Name, the same key GetActionByName takes.
            AddinRegistry.SetRelatedAction(addinActionType, newButton, newCommand, context.AddInInstance, context.ApplicationObject);

            try
            {
                // Starts a group at the control after the new button; when there is no control at
                // that index the access throws and is ignored.
                commandBar.Controls[location+1].BeginGroup = true;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Compares corners in the order top-left with top-right, top-right with bottom-left, then
        /// bottom-left with bottom-right, and returns the first colour of a matching pair. If none
        /// match it returns the bottom-right pixel.
        /// </summary>
        private static Color GuessTransparentColor(Bitmap bitmap)
        {
            Color c1 = bitmap.GetPixel(0, 0);
            Color c2 = bitmap.GetPixel(bitmap.Width - 1, 0);
            Color c3 = bitmap.GetPixel(0, bitmap.Height - 1);
            Color c4 = bitmap.GetPixel(bitmap.Width - 1, bitmap.Height - 1);

            if (c1 == c2) return c1;
            if (c2 == c3) return c2;
            if (c3 == c4) return c3;

            return c4;
        }

        /// <summary>
        /// Builds a 16x16 24-bit bitmap. Source pixels beyond the source's width or height are
        /// filled with the guessed background, and larger sources are cropped to their top-left
        /// 16x16.
        /// </summary>
        protected static Bitmap PrepareImage(Image image, Color transparentColor)
        {
            Bitmap srcBitmap = new Bitmap(image);
            Bitmap orig = new Bitmap(16, 16, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            // Alpha is forced to 255 so the guess compares equal to the opaque pixels written
            // below.
            Color origTransparentColor = Color.FromArgb(255, GuessTransparentColor(srcBitmap));

            for (int x = 0; x < 16; x++)
            {
                for (int y = 0; y < 16; y++)
                {
                    Color pixel = origTransparentColor;

                    if ((x < srcBitmap.Width) && (y < srcBitmap.Height))
                        pixel = srcBitmap.GetPixel(x, y);

                    // Alpha is forced to 255, as on the guessed background, so the comparison
                    // works for a translucent background too.
                    pixel = Color.FromArgb(255, pixel);
                    // A real colour that happens to equal the transparent key has its red channel
                    // nudged by one, so it is not drawn as transparent. With the key
                    // (236,233,216), a matching source pixel becomes (235,233,216). Every other
                    // background or key pixel becomes the key.
                    if ((pixel != origTransparentColor) && (pixel != transparentColor))
                        orig.SetPixel(x, y, pixel);
                    else
                        if ((transparentColor != origTransparentColor) && (pixel == transparentColor))
                            if (pixel.R > 0)
                                orig.SetPixel(x, y, Color.FromArgb(pixel.R - 1, pixel.G, pixel.B));
                            else
                                orig.SetPixel(x, y, Color.FromArgb(pixel.R + 1, pixel.G, pixel.B));
                        else
                            orig.SetPixel(x, y, transparentColor);
                }
            }

            srcBitmap.Dispose();
            return orig;
        }

        /// <summary>
        /// Marks each pixel black where it is fully opaque and differs from the guessed background,
        /// and white elsewhere.
        /// </summary>
        protected static Bitmap PrepareMask(Image image)
        {
            Bitmap srcBitmap = new Bitmap(image);
            Bitmap mask = new Bitmap(16, 16, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            Color transparentColor = GuessTransparentColor(srcBitmap);

            for (int x = 0; x < image.Width; x++)
            {
                for (int y = 0; y < image.Height; y++)
                {
                    Color color = srcBitmap.GetPixel(x, y);

                    Color maskColor = (((color != transparentColor) && (color.A >= 255)) ? Color.Black : Color.White);
                    mask.SetPixel(x, y, maskColor);
                }
            }

            return mask;
        }

        /// <summary>
        /// Only the icon handle is taken from the result; the other fields are left unread.
        /// </summary>
        protected static Icon GetIconFromFile(string path)
        {
            SHFILEINFO shinfo = new SHFILEINFO();

            // The flags ask for the small icon handle of the file itself, so an .exe yields its
            // shown icon.
            SHGetFileInfo(path, 0x00000080, ref shinfo,
                Marshal.SizeOf(shinfo), (0x00000001 | 0x00000100));


            return Icon.FromHandle(shinfo.hIcon);
        }

        /// <summary>
        /// A missing file leaves the button's current picture unchanged.
        /// </summary>
        public static void SetControlPicture(CommandBarButton button, string fileName)
        {
            if (!File.Exists(fileName))
                return;

            Image icon = GetImageFromAnyFormat(fileName);

            // Both bitmaps are disposed once their pixels have been copied on, so only the COM
            // picture stays attached to the button.
            Bitmap ic16 = PrepareImage(icon, VS_MENUCOLOR);
            icon.Dispose();


            button.Picture = CreatePictureDisp(ic16);
            ic16.Dispose();

        }

        protected static Image GetImageFromAnyFormat(string path)
        {
            string lcPath = path.ToLower();
            // Executables and icon files go through the shell so their displayed icon is used.
            // Every other extension is decoded by GDI+ with embedded colour management applied.
            if (lcPath.EndsWith(".exe") || lcPath.EndsWith(".ico"))
            {
                return GetIconFromFile(path).ToBitmap();
            }

            return Image.FromFile(path, true);
        }

        /// <summary>
        /// Lets the native loader fill the out parameter with an IPictureDisp; the return code is
        /// ignored and null is returned if nothing was set.
        /// </summary>
        protected static object OleLoadPictureFile(string fileName)
        {
            object oPictureDispOut = null;
            IconUtils.OleLoadPictureFile(fileName, ref oPictureDispOut);
            return oPictureDispOut;
        }

        /// <summary>
        /// The cast to StdPicture is what the button's Picture property takes.
        /// </summary>
        protected static StdPicture CreatePictureDisp(Image image)
        {
            return (StdPicture)ImageConverter.GetIPictureDispFromImage(image);
        }



    }
}
