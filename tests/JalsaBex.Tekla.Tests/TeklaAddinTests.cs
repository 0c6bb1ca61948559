/*
 * Exercises the Tekla add-in's model information provider, client and camera helper against a
 * Tekla model and views that each test sets up through the static Model.OpenModel and ViewHandler
 * calls. Because that state is static, each test sets the open model again before it shows or
 * inserts views. The provider that CreateProvider builds then reads cameras or connection state
 * from it. The tests expect millimetre positions and degree fields of view to come back in metres
 * and radians, and orthographic cameras to survive a round trip through
 * TeklaCameraHelper.ToViewCamera.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Services;
using PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Utils;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Xunit;
using ProjectSummary = PriraTix.JalsaBex.Data.ExternalServiceObjects.ProjectSummary;

namespace JalsaBex.Tekla.Tests
{
    /// <summary>The Tekla add-in's own classes on the stand-in Tekla Structures, whose open model and views the tests fill.</summary>
    public class TeklaAddinTests
    {
        /// <summary>
        /// Grants every permission, so no permission check stands between the provider and the
        /// camera or viewpoint results under test. Loading for a project completes at once.
        /// </summary>
        private sealed class AllowedToEdit : IPermissionService
        {
            public bool CanCreateIssue() => true;
            public bool CanEditIssue() => true;
            public bool CanArchiveIssue() => true;
            public bool CanViewIssue() => true;
            public bool CanAddModelsSheets() => true;
            public Task LoadForSelectedProjectAsync() => Task.CompletedTask;
        }

        /// <summary>
        /// Each call makes a new selection with project 10 chosen, so tests never share a selection
        /// and only the client passed in differs.
        /// </summary>
        private static TeklaModelInformationProvider CreateProvider(TeklaClient client)
        {
            var selection = new CurrentProjectAndHubContextProvider();
            selection.SetSelectedProject(new ProjectSummary { Id = 10 });
            return new TeklaModelInformationProvider(client, selection, new AllowedToEdit());
        }

        /// <summary>
        /// Only a permanent view is inserted into the model before it is shown. A non-permanent one
        /// is shown without ever being inserted, which is how the views-to-issues test gets a
        /// temporary view.
        /// </summary>
        private static View ShowView(string name, bool permanent)
        {
            var view = new View { Name = name };
            if (permanent)
            {
                view.Insert();
            }

            ViewHandler.ShowView(view);
            return view;
        }

        [Fact]
        public void Viewpoint_TakesTheViewsPerspectiveCamera_InMetresAndRadians()
        {
            Model.OpenModel = new ModelInfo { ModelName = "Warehouse" };
            var view = ShowView("3D", permanent: true);
            // The direction (0,2,0) and up vector (0,0,5) are not unit length, so the assertions
            // check that the provider normalises them to (0,1,0) and Z = 1.
            ViewHandler.SetViewCamera(new ViewCamera
            {
                View = view,
                Location = new Point(12000, -3500, 4200),
                DirectionVector = new Vector(0, 2, 0),
                UpVector = new Vector(0, 0, 5),
                Projection = ProjectionType.Perspective,
                FieldOfView = 60
            });

            var camera = CreateProvider(new TeklaClient()).GetCameraInformation(view);

            Assert.Equal(CameraViewType.Perspective, camera.CameraViewType);
            // Positions are given in millimetres: 12000, -3500 and 4200 divided by 1000 give 12,
            // -3.5 and 4.2 metres.
            Assert.Equal((12.0, -3.5, 4.2), (camera.Position.X.Value, camera.Position.Y.Value, camera.Position.Z.Value));
            Assert.Equal((0.0, 1.0, 0.0), (camera.Direction.X.Value, camera.Direction.Y.Value, camera.Direction.Z.Value));
            Assert.Equal(1.0, camera.UpVector.Z);
            // A 60 degree field of view is expected as 60 × π / 180 = π/3 radians, compared to
            // nine decimal places.
            Assert.Equal(Math.PI / 3, camera.FOV.Value, 9);
        }

        [Fact]
        public void OrthogonalCamera_GoesBackToTheViewAsItCame_AndAHiddenViewHasNone()
        {
            Model.OpenModel = new ModelInfo { ModelName = "Warehouse" };
            var view = ShowView("Plan", permanent: true);
            var provider = CreateProvider(new TeklaClient());
            // The ortho width and height are expected in metres as half of the view's width and
            // height: 40000 mm gives 20 and 30000 mm gives 15.
            ViewHandler.SetViewCamera(new ViewCamera
            {
                View = view,
                Location = new Point(500, 1500, 30000),
                DirectionVector = new Vector(0, 0, -1),
                UpVector = new Vector(0, 1, 0),
                Width = 40000,
                Height = 30000
            });

            var camera = provider.GetCameraInformation(view);
            Assert.Equal((CameraViewType.Orthographic, 20.0, 15.0, 30.0), (camera.CameraViewType, camera.OrthoWidth.Value, camera.OrthoHeight.Value, camera.ViewToWorldScale));

            // Converting the read camera back and setting it must restore the millimetre location
            // and the full width and height, so ToViewCamera undoes the halving and unit change.
            ViewHandler.SetViewCamera(TeklaCameraHelper.ToViewCamera(camera, view));
            var shownAgain = new ViewCamera { View = view };
            ViewHandler.GetViewCamera(shownAgain);
            Assert.Equal((500.0, 1500.0, 30000.0, 40000.0, 30000.0), (shownAgain.Location.X, shownAgain.Location.Y, shownAgain.Location.Z, shownAgain.Width, shownAgain.Height));

            // This view is inserted but never shown, so there is no camera to read and the
            // provider returns null.
            var hidden = new View { Name = "Elevation" };
            hidden.Insert();
            Assert.Null(provider.GetCameraInformation(hidden));
        }

        [Fact]
        public void ConnectionCheck_FollowsTheModelOpenInTekla()
        {
            var client = new TeklaClient();
            var provider = CreateProvider(client);

            // With no open model, the client reports not connected and no viewpoint can be
            // created.
            Model.OpenModel = null;
            Assert.False(client.IsConnected);
            Assert.False(provider.CanCreateViewpoint);

            // The same client and provider see the newly opened model without being rebuilt, so
            // connection is read from the model open at the time of the call.
            Model.OpenModel = new ModelInfo { ModelName = "Warehouse" };
            Assert.True(provider.CheckTeklaIsStillConnected());
            Assert.True(provider.CanCreateViewpointFromActiveView);
        }

        [Fact]
        public void ViewsToIssues_OffersThePermanentViews_NamedAndVisibleOrNot()
        {
            Model.OpenModel = new ModelInfo { ModelName = "Warehouse" };
            // Three cases: permanent and shown, shown but never inserted, and inserted but not
            // shown.
            ShowView("Shown saved view", permanent: true);
            ShowView("Temporary view", permanent: false);
            new View { Name = "Hidden saved view" }.Insert();

            // As ViewsToIssuesCommand lists them: the permanent views' identifiers, then every view, its properties read.
            var permanent = ViewHandler.GetPermanentViews().ToList(false).Select(v => v.Identifier).ToList();
            var offered = ViewHandler.GetAllViews().ToList(true).Where(v => permanent.Contains(v.Identifier)).ToDictionary(v => v.Name, v => v.IsVisible());

            Assert.True(offered["Shown saved view"]);
            Assert.False(offered["Hidden saved view"]);
            Assert.DoesNotContain("Temporary view", offered.Keys);
            // Listing without reading properties leaves every Name null, which is why the lookup
            // above passes true.
            Assert.All(ViewHandler.GetAllViews().ToList(false), v => Assert.Null(v.Name));
        }
    }
}
