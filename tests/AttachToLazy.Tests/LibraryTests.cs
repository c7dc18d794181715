using System;
using System.Drawing;
using System.Linq;
using DeclarativeAddinCreator;
using DeclarativeAddinCreator.Helpers;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;
using VisualStudio;
using Xunit;

namespace AttachToLazy.Tests
{
    /// <summary>
    /// The rules of DeclarativeAddinCreator that the add-in's toolbar rests on.
    /// </summary>
    public class LibraryTests
    {
        [AddinButtonCaption("Probe", "Probe tooltip"), AddinButtonIconName("probe.png")]
        public class ProbeAction : AddinActionBase
        {
            public override void Execute()
            {
            }

            public override void OnDisconnect()
            {
            }
        }

        private class IconProbe : IconUtils
        {
            public static Bitmap Prepare(Image image, Color transparentColor)
            {
                return PrepareImage(image, transparentColor);
            }
        }

        [Fact]
        public void ConfiguratorRefusesAButtonBeforeItsBarAndASecondBar()
        {
            // xUnit's Assert.Throws matches the exact type, so these checks pass only if the
            // library throws a plain Exception and not a subclass of it.
            Assert.Throws<Exception>(() => new ButtonLocationConfigurator().PlaceButton<ProbeAction>());

            ButtonLocationConfigurator configurator = new ButtonLocationConfigurator().UnderCommandBar("First");
            // The call that creates configurator succeeds, so only the second UnderCommandBar call
            // is meant to throw.
            Assert.Throws<Exception>(() => configurator.UnderCommandBar("Second"));
        }

        [Fact]
        public void UnderMenuPlacesButtonsInThePopupOfABarThatExists()
        {
            Dte host = new Dte();
            DTE2 ide = (DTE2)host.Proxy;
            CommandBars bars = (CommandBars)ide.CommandBars;
            AddinCreatorContext context = new AddinCreatorContext(ide, (EnvDTE.AddIn)new VisualStudio.AddIn("Probe.Connect").Proxy, (Commands2)ide.Commands, bars);
            ButtonLocationConfigurator configurator = new ButtonLocationConfigurator()
                .UnderCommandBar("MenuBar")
                .UnderMenu("Tools")
                .PlaceButton<ProbeAction>();

            AddinReflector.LoadButtonsByConfiguration(configurator, context);

            // MenuBar already exists in the host, so the button must be added to it, not placed on
            // a second bar with the same name.
            Assert.Single(host.Bars, bar => bar.Name == "MenuBar");
            CommandBarPopup tools = (CommandBarPopup)bars["MenuBar"].Controls["Tools"];
            // Command bar controls are indexed from 1, so index 1 is the first control in the
            // Tools popup.
            Assert.Equal("Probe", tools.CommandBar.Controls[1].Caption);
            // The registry key is the add-in name, a dot and the action class name:
            // "Probe.Connect" + "." + "ProbeAction".
            Assert.IsType<ProbeAction>(AddinRegistry.GetActionByName("Probe.Connect.ProbeAction"));
        }

        [Fact]
        public void UnderMenuReachesAMenuInsideAMenu()
        {
            Dte host = new Dte();
            DTE2 ide = (DTE2)host.Proxy;
            // The host's MenuBar holds a single control, the Tools popup, and this takes the bar
            // that the popup opens.
            Bar tools = host.Bars.Single(bar => bar.Name == "MenuBar").All.Single().PopupBar;
            tools.Insert(new BarControl("Options", new Bar("Options")), 1);
            AddinCreatorContext context = new AddinCreatorContext(ide, (EnvDTE.AddIn)new VisualStudio.AddIn("Nested.Connect").Proxy, (Commands2)ide.Commands, (CommandBars)ide.CommandBars);
            ButtonLocationConfigurator configurator = new ButtonLocationConfigurator()
                .UnderCommandBar("MenuBar")
                .UnderMenu("Tools")
                .UnderMenu("Options")
                .PlaceButton<ProbeAction>();

            AddinReflector.LoadButtonsByConfiguration(configurator, context);

            // Tools still has only one control, Options, so the button must have been placed
            // inside Options and not inside Tools.
            Assert.Equal("Probe", tools.All.Single().PopupBar.All.Single().Caption);
        }

        [Fact]
        public void PrepareImagePadsToSixteenAndTurnsTheGuessedBackgroundTransparent()
        {
            Color red = Color.FromArgb(200, 0, 0);
            Color blue = Color.FromArgb(0, 0, 200);
            Color green = Color.FromArgb(0, 200, 0);
            Color transparent = Color.FromArgb(236, 233, 216);
            Bitmap source = new Bitmap(8, 8);
            using (Graphics graphics = Graphics.FromImage(source))
                graphics.Clear(blue);
            // The corners differ but for top-right and bottom-left, so blue is the guess.
            source.SetPixel(0, 0, red);
            // The corners are now red at the top left, green at the bottom right and blue at the
            // other two.
            source.SetPixel(7, 7, green);

            Bitmap prepared = IconProbe.Prepare(source, transparent);

            // The 8 by 8 image is padded to 16 by 16 and stays at the top left, so pixel (7,7)
            // keeps its green.
            Assert.Equal(new Size(16, 16), prepared.Size);
            Assert.Equal(red.ToArgb(), prepared.GetPixel(0, 0).ToArgb());
            Assert.Equal(green.ToArgb(), prepared.GetPixel(7, 7).ToArgb());
            Assert.Equal(transparent.ToArgb(), prepared.GetPixel(7, 0).ToArgb());
            // Pixel (15,15) lies in the added padding, which also gets the transparent colour.
            Assert.Equal(transparent.ToArgb(), prepared.GetPixel(15, 15).ToArgb());

            // A background whose corners are see-through is guessed and made transparent as well.
            Bitmap seeThrough = new Bitmap(8, 8);
            using (Graphics graphics = Graphics.FromImage(seeThrough))
            {
                // An alpha of 0 makes the whole background see-through, and only the 4 by 4 red
                // square from (2,2) to (5,5) is drawn over it.
                graphics.Clear(Color.FromArgb(0, blue));
                graphics.FillRectangle(new SolidBrush(red), 2, 2, 4, 4);
            }

            prepared = IconProbe.Prepare(seeThrough, transparent);

            Assert.Equal(red.ToArgb(), prepared.GetPixel(3, 3).ToArgb());
            Assert.Equal(transparent.ToArgb(), prepared.GetPixel(0, 0).ToArgb());
            Assert.Equal(transparent.ToArgb(), prepared.GetPixel(15, 15).ToArgb());
        }
    }
}
