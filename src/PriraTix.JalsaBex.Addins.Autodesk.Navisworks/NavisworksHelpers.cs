/*
 * Converts Navisworks viewpoint, sectioning, selection and hidden-item state into plain exportable
 * models, and restores sectioning from those models back into the active view. Points leaving
 * Navisworks are divided by a document-unit factor to get meters, and points coming in are
 * multiplied by the same factor. Hidden and selected items are grouped per model, keyed by a GUID
 * stored as a user property on the model root, and their ids are split into Revit-style and long
 * IFC-style groups. Many calls go through the COM bridge state for image export, selection,
 * zooming, file deletion and writing user properties, so they act on the application's active
 * session.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ModelInterpreters;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using Newtonsoft.Json;
using DataProperty = Autodesk.Navisworks.Api.DataProperty;
using Document = Autodesk.Navisworks.Api.Document;
using ModelItem = Autodesk.Navisworks.Api.ModelItem;
using ModelItemCollection = Autodesk.Navisworks.Api.ModelItemCollection;
using GuidConverter = JalsaBex.Common.BIMModeling.GuidConverter;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks
{
    public static partial class NavisworksHelpers
    {
        private const string NAVISWORKS_SIMULATE_RUNTIME_NAME = "navisworks simulate";
        private const string NAVISWORKS_MANAGE_RUNTIME_NAME = "navisworks manage";
        private const string JALSABEX_CATEGORY_NAME = "JalsaBex";
        private const string JALSABEX_GUID_PROPERTY_NAME = "GUID";
        /// <summary>
        /// Number of clip plane slots read from a clip plane set; both plane export methods walk
        /// indices 0 through 5.
        /// </summary>
        private const int CLIP_PLANES_COUNT = 6;

        /// <summary>
        /// Separator used to cut a query string off an absolute URI before its extension is read.
        /// </summary>
        private const char QUERY_PARAMETER_CHAR = '?';

        #region Methods - Public

        // Get camera information from the current viewpoint.
        public static CameraInformation GenerateCameraInformation(Document doc, global::Autodesk.Navisworks.Api.Viewpoint oVP)
        {
            // The factor is document units per meter, so dividing a document value by it yields
            // meters.
            var scaleToMeter = GetDocUnitScaleFactor(doc);

            // Direction and up vector are taken from the caller's viewpoint before it is copied;
            // the copy only changes focal distance, so its rotation is the same.
            var direction = GetViewDirection(oVP);
            var upVector = GetViewUpVector(oVP);

            var focalDistance = 1d;

            // Works on a copy so that setting a default focal distance does not change the
            // viewpoint the caller passed in.
            oVP = oVP.CreateCopy();
            if (!oVP.HasFocalDistance)
            {
                oVP.FocalDistance = focalDistance;
            }

            var cameraInformation = new CameraInformation();
            if (oVP.Projection == global::Autodesk.Navisworks.Api.ViewpointProjection.Orthographic)
            {
                cameraInformation.CameraViewType = CameraViewType.isometric;

                // Half the vertical extent at the focal distance, converted to meters.
                var sizeInMeter = oVP.VerticalExtentAtFocalDistance / 2 / scaleToMeter;

                // The up vector is normalized, so its length is about 1 and the scale is mostly
                // 3.125 times the half-extent in meters.
                cameraInformation.ViewToWorldScale = 3.125 * sizeInMeter / upVector.Length;

                // Half the height field converted to meters; width follows from height times
                // aspect ratio, e.g. height 5 and aspect 1.6 give width 8.
                cameraInformation.OrthoHeight = oVP.HeightField / scaleToMeter / 2;
                cameraInformation.OrthoWidth = cameraInformation.OrthoHeight * oVP.AspectRatio;
            }
            else
            {
                cameraInformation.CameraViewType = CameraViewType.perspective;

                // Only the perspective branch exports the focal distance; the orthographic branch
                // leaves these two camera fields unset.
                focalDistance = oVP.FocalDistance;

                cameraInformation.FieldOfView = focalDistance;
                cameraInformation.FOV = oVP.HeightField;
            }

            // Direction and up vector are unit vectors, so they are exported unscaled; only the
            // position is converted to meters.
            cameraInformation.Direction = new Point3D(direction.X, direction.Y, direction.Z);
            cameraInformation.UpVector = new Point3D(upVector.X, upVector.Y, upVector.Z);

            cameraInformation.Position = GetExportablePoint3D(doc, oVP.Position);
            return cameraInformation;
        }

        /// <summary>
        /// Divides each coordinate by the unit factor; for a Feet document, x = 10 becomes 10 /
        /// 3.28084, about 3.048 meters.
        /// </summary>
        public static Point3D GetExportablePoint3D(this Document doc, global::Autodesk.Navisworks.Api.Point3D point)
        {
            var scaleToMeter = GetDocUnitScaleFactor(doc);

            return new Point3D(point.X / scaleToMeter, point.Y / scaleToMeter, point.Z / scaleToMeter);
        }

        /// <summary>
        /// Returns how many document units make one meter, e.g. 1000 for millimeters and 0.001 for
        /// kilometers; any unit not listed falls back to 1, treating the document as meters.
        /// </summary>
        public static double GetDocUnitScaleFactor(this Document doc)
        {
            switch (doc.Units)
            {
                case global::Autodesk.Navisworks.Api.Units.Centimeters:
                    return 100;
                case global::Autodesk.Navisworks.Api.Units.Feet:
                    return 3.28084;
                case global::Autodesk.Navisworks.Api.Units.Inches:
                    return 39.3701;
                case global::Autodesk.Navisworks.Api.Units.Millimeters:
                    return 1000;
                case global::Autodesk.Navisworks.Api.Units.Meters:
                    return 1;
                case global::Autodesk.Navisworks.Api.Units.Micrometers:
                    return 1000000;
                case global::Autodesk.Navisworks.Api.Units.Miles:
                    return 0.000621371;
                case global::Autodesk.Navisworks.Api.Units.Kilometers:
                    return 0.001;
                case global::Autodesk.Navisworks.Api.Units.Mils:
                    return 39370.0787;
                case global::Autodesk.Navisworks.Api.Units.Yards:
                    return 1.09361;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Rotates the camera's local forward axis (0, 0, -1) into world space with the product q *
        /// v * q⁻¹, where v is the axis written as a quaternion with zero scalar part.
        /// </summary>
        private static global::Autodesk.Navisworks.Api.Vector3D GetViewDirection(global::Autodesk.Navisworks.Api.Viewpoint viewpoint)
        {
            var viewpointRotationIn3DSpace = viewpoint.Rotation;

            // A,B,C hold x,y,z and D holds w, so this is the pure quaternion for the local -Z
            // axis.
            var forward = new global::Autodesk.Navisworks.Api.Rotation3D(0, 0, -1, 0);
            var inverseRotation = viewpointRotationIn3DSpace.Invert();
            var rot1 = MultiplyRotation3D(forward, inverseRotation);
            // With the identity rotation (0, 0, 0, 1) the result is (0, 0, -1, 0), so the exported
            // direction is (0, 0, -1).
            var rotation = MultiplyRotation3D(viewpointRotationIn3DSpace, rot1);

            return new global::Autodesk.Navisworks.Api.Vector3D(rotation.A, rotation.B, rotation.C).Normalize();
        }

        /// <summary>
        /// Same rotation as GetViewDirection but applied to the local +Y axis; with the identity
        /// rotation the result is (0, 1, 0).
        /// </summary>
        private static global::Autodesk.Navisworks.Api.Vector3D GetViewUpVector(global::Autodesk.Navisworks.Api.Viewpoint oVP)
        {
            var rotation = oVP.Rotation;
            var cameraInverseRotation = rotation.Invert();
            var rot1 = MultiplyRotation3D(new global::Autodesk.Navisworks.Api.Rotation3D(0, 1, 0, 0), cameraInverseRotation);
            global::Autodesk.Navisworks.Api.Rotation3D r = MultiplyRotation3D(rotation, rot1);

            return new global::Autodesk.Navisworks.Api.Vector3D(r.A, r.B, r.C).Normalize();
        }

        #endregion

        #region Methods - Convert from Dynamo

        /// <summary>
        /// Inverse of GetExportablePoint3D: meters are multiplied by the active document's unit
        /// factor, so 2 m in a millimeter document becomes 2000.
        /// </summary>
        public static global::Autodesk.Navisworks.Api.Point3D GetNavisworksPoint3D(Point3D point3D)
        {
            var scaleToMeter = GetDocUnitScaleFactor(global::Autodesk.Navisworks.Api.Application.ActiveDocument);

            return new global::Autodesk.Navisworks.Api.Point3D(
                point3D.X.Value * scaleToMeter,
                point3D.Y.Value * scaleToMeter,
                point3D.Z.Value * scaleToMeter);
        }

        /// <summary>
        /// Maps 0–255 channels to the 0–1 range Navisworks colors use; 255 gives 1.0 and 128 gives
        /// about 0.502.
        /// </summary>
        public static global::Autodesk.Navisworks.Api.Color GetNavisworksColor(Color color)
        {
            return new global::Autodesk.Navisworks.Api.Color(color.R / (double)255, color.G / (double)255, color.B / (double)255);
        }

        #endregion

        #region Methods - Private

        /// <summary>
        /// Hamilton product r2 * r1 with D as the scalar part; the order matters because quaternion
        /// multiplication is not commutative.
        /// </summary>
        private static global::Autodesk.Navisworks.Api.Rotation3D MultiplyRotation3D(global::Autodesk.Navisworks.Api.Rotation3D r2, global::Autodesk.Navisworks.Api.Rotation3D r1)
        {
            var result = new global::Autodesk.Navisworks.Api.Rotation3D(
                r2.D * r1.A + r2.A * r1.D + r2.B * r1.C - r2.C * r1.B, // x
                r2.D * r1.B + r2.B * r1.D + r2.C * r1.A - r2.A * r1.C, // y 
                r2.D * r1.C + r2.C * r1.D + r2.A * r1.B - r2.B * r1.A, // z 
                r2.D * r1.D - r2.A * r1.A - r2.B * r1.B - r2.C * r1.C); // w
            // Normalizing keeps the result a unit quaternion; the pure axis quaternions used by
            // the view helpers already have length 1.
            result.Normalize();

            return result;
        }

        #endregion

        /// <summary>
        /// Renders the current view to a PNG in a temp file through the COM image export plugin,
        /// compresses it and returns the bytes.
        /// </summary>
        public static byte[] GetViewpointImage(System.Windows.Size imageSize, double aspectRatio)
        {
            var state = global::Autodesk.Navisworks.Api.ComApi.ComApiBridge.State;
            var imagePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            // The larger requested side becomes the image height and the width is height times
            // aspectRatio; 800 x 600 with aspect 1.5 gives 1200 x 800.
            var maxSize = Math.Max(imageSize.Width, imageSize.Height);

            try
            {
                // Plugin options are fetched, edited by property name, then passed back in
                // DriveIOPlugin; properties not matched keep their current values.
                var pluginRecord = state.GetIOPluginOptions("lcodpimage");

                foreach (global::Autodesk.Navisworks.Api.Interop.ComApi.InwOaProperty iProperty in pluginRecord.Properties())
                {
                    if (iProperty.name == "export.image.format")
                    {
                        iProperty.value = "lcodpexpng";
                    }

                    if (iProperty.name == "export.image.width")
                    {
                        iProperty.value = (int)(maxSize * aspectRatio);
                    }

                    if (iProperty.name == "export.image.height")
                    {
                        iProperty.value = (int)maxSize;
                    }
                }

                // The plugin writes the image file to imagePath before it is loaded.
                state.DriveIOPlugin("lcodpimage", imagePath, pluginRecord);

                // The using blocks dispose the loaded image before the finally block runs,
                // releasing the file handle so the delete can succeed.
                using (var image = Image.FromFile(imagePath))
                {
                    using (var compressedImage = ImageCompressor.CompressImage(image))
                    {
                        return compressedImage.ToArray();
                    }
                }
            }
            finally
            {
                // Runs on success and on failure; File.Delete does not throw when the export never
                // created the file.
                File.Delete(imagePath);
            }
        }

        /// <summary>
        /// Builds one entry per model that has hidden items, reporting either the whole model or
        /// the ids of its hidden elements; the stopwatches only time the steps for
        /// OutputStopwatchElapsed.
        /// </summary>
        public static HiddenElementsInfo GetHiddenElementModels(Document document)
        {
            var swSearchHiddenElements = Stopwatch.StartNew();
            var hiddenElementsInfo = new HiddenElementsInfo();

            // Find all hidden elements
            var hiddenElements = TreeNavigationUtils.FindAllHiddenElements(document);

            var swItemsIds = new Stopwatch();
            var swFindLastItems = new Stopwatch();

            foreach (KeyValuePair<global::Autodesk.Navisworks.Api.Model, List<ModelItem>> hiddenElement in hiddenElements)
            {
                var modelId = GetOrCreateModelUniqueId(hiddenElement.Key);
                var items = hiddenElement.Value;

                // Relies on each model's list holding at least one item; when that first item is a
                // model root, the whole model is treated as hidden.
                var isModelHidden = hiddenElement.Value.First().HasModel;
                // A hidden model is reported by its stored model GUID alone instead of by its
                // element ids.
                var itemsGuidsList = isModelHidden ? new List<string> { modelId.Guid } : CollectHiddenItemGuids(items, swFindLastItems, swItemsIds);

                AddHiddenElementsToInfo(hiddenElementsInfo, modelId, itemsGuidsList, isModelHidden);
            }

            OutputStopwatchElapsed(swItemsIds, "Build hidden items IDs list");
            OutputStopwatchElapsed(swFindLastItems, "FindLastItemsInDescendants");
            OutputStopwatchElapsed(swSearchHiddenElements);

            return hiddenElementsInfo;
        }

        /// <summary>
        /// Expands hidden containers into their items, then keeps the unique ids of each item that
        /// has a qualifying ancestor-or-self with a non-empty instance GUID.
        /// </summary>
        private static List<string> CollectHiddenItemGuids(List<ModelItem> items, Stopwatch swFindLastItems, Stopwatch swItemsIds)
        {
            var itemsGuidsList = new List<string>();

            swFindLastItems.Start();

            // Expansion replaces the caller's list locally, so the loop sees the expanded items
            // and not the original containers.
            items = TreeNavigationUtils.ExpandModelItemContainersRecursively(items);

            swFindLastItems.Stop();

            swItemsIds.Start();
            foreach (var item in items)
            {
                // Model root items are skipped; only items inside a model contribute ids.
                if (!item.HasModel)
                {
                    // Finds the first ancestor or self with a non-empty instance GUID, passing a
                    // predicate that matches containers and the IFC Axis/Plan items from
                    // MustIgnoreModelItemAsHidden.
                    var parent = TreeNavigationUtils.FindFirstAncestorOrSelf(item, it => it.InstanceGuid != Guid.Empty, it => it.IsContainer() || MustIgnoreModelItemAsHidden(it));

                    if (parent != null)
                    {
                        // The item's own ids are added, not the ancestor's; the ancestor only
                        // decides whether the item is included.
                        var itemGuids = item.GetItemUniqueIds();
                        itemsGuidsList.AddRange(itemGuids);
                    }
                }
            }
            swItemsIds.Stop();

            return itemsGuidsList;
        }

        /// <summary>
        /// Splits one model's ids into a Revit group and an IFC group, each tagged with its own
        /// fixed identifier, and adds only non-empty groups to the result.
        /// </summary>
        private static void AddHiddenElementsToInfo(HiddenElementsInfo hiddenElementsInfo, DocumentId modelId, List<string> modelsGuids, bool isModelHidden)
        {
            var hiddenRevitElementsInfo = new DocumentHiddenElements(modelId, "04029aa4-abf4-46b5-ae95-86c75f1e9504") { IsModelHidden = isModelHidden };
            var hiddenIfcElementsInfo = new DocumentHiddenElements(modelId, "36ddd98e-b0bb-413d-860c-6f87e852e31c") { IsModelHidden = isModelHidden };

            foreach (var guid in modelsGuids)
            {
                // The Revit check runs first, so an id matching both formats goes only to the
                // Revit group; ids matching neither are dropped.
                if (GuidConverter.IsValidRevitUniqueId(guid))
                {
                    hiddenRevitElementsInfo.ElementsId.Add(guid);
                    continue;
                }

                if (GuidConverter.IsValidLongIfcGuid(guid))
                {
                    hiddenIfcElementsInfo.ElementsId.Add(guid);
                    continue;
                }
            }

            // Duplicates are removed only after sorting, so ids gathered from several items appear
            // once per group.
            if (hiddenRevitElementsInfo.ElementsId.Any())
            {
                hiddenRevitElementsInfo.ElementsId = hiddenRevitElementsInfo.ElementsId.Distinct().ToList();
                hiddenElementsInfo.HiddenElements.Add(hiddenRevitElementsInfo);
            }

            if (hiddenIfcElementsInfo.ElementsId.Any())
            {
                hiddenIfcElementsInfo.ElementsId = hiddenIfcElementsInfo.ElementsId.Distinct().ToList();
                hiddenElementsInfo.HiddenElements.Add(hiddenIfcElementsInfo);
            }
        }

        /// <summary>
        /// Matches non-composite items of class LcIFCRepresentationHolder named exactly Axis or
        /// Plan.
        /// </summary>
        private static bool MustIgnoreModelItemAsHidden(ModelItem item)
        {
            return !item.IsComposite && item.ClassName == "LcIFCRepresentationHolder" &&
                   (item.DisplayName == "Axis" || item.DisplayName == "Plan");
        }

        #region ModelItems

        public static void ZoomAroundModelItems(List<ModelItem> modelItems)
        {
            var modelItemCollection = new ModelItemCollection();
            modelItemCollection.AddRange(modelItems);

            ZoomAroundModelItems(modelItemCollection);
        }

        /// <summary>
        /// Converts the items into a COM selection and zooms the current view onto it without
        /// changing the document's selection.
        /// </summary>
        public static void ZoomAroundModelItems(ModelItemCollection modelItems)
        {
            var state = global::Autodesk.Navisworks.Api.ComApi.ComApiBridge.State;

            var selection = global::Autodesk.Navisworks.Api.ComApi.ComApiBridge.ToInwOpSelection(modelItems);

            state.ZoomInCurViewOnSel(selection);
        }

        /// <summary>
        /// Replaces the application's current selection with the given items through the COM state.
        /// </summary>
        public static void SetSelectedItems(ModelItemCollection modelItems)
        {
            var state = global::Autodesk.Navisworks.Api.ComApi.ComApiBridge.State;

            global::Autodesk.Navisworks.Api.Interop.ComApi.InwOpSelection selection = global::Autodesk.Navisworks.Api.ComApi.ComApiBridge.ToInwOpSelection(modelItems);

            state.CurrentSelection = selection;
        }

        /// <summary>
        /// Returns null when nothing is selected; otherwise builds Revit and IFC id groups per
        /// model in the same way as the hidden-element path.
        /// </summary>
        public static SelectedElementsInfo GetSelectedElementModels(Document document)
        {
            var documentElements = TreeNavigationUtils.FindAllSelectedElements(document);

            if (!documentElements.Any())
            {
                return null;
            }

            var selectedElementsInfo = new SelectedElementsInfo();

            foreach (var documentElement in documentElements)
            {
                var model = documentElement.Key;
                var items = documentElement.Value;

                var guidElementsGuids = new List<string>();

                // Model root items are skipped, so selecting only a model root produces no ids for
                // that model.
                foreach (var item in items.Where(it => !it.HasModel))
                {
                    guidElementsGuids.AddRange(item.GetItemUniqueIds());
                }

                // Each group is keyed by the model's stored id and by the GUID of the matching
                // model interpreter; getting the model id may write a GUID property to the model
                // root.
                var revitSelectedElements = new DocumentSelectedElements(GetOrCreateModelUniqueId(model), ModelInterpreterFactory.GetInterpreterOrDefault<RevitInterpreter>().Guid);
                var ifcSelectedElements = new DocumentSelectedElements(GetOrCreateModelUniqueId(model), ModelInterpreterFactory.GetInterpreterOrDefault<GenericInterpreter>().Guid);

                // Revit format is tested first, so an id valid in both formats is counted once, in
                // the Revit group.
                foreach (var guid in guidElementsGuids)
                {
                    if (GuidConverter.IsValidRevitUniqueId(guid))
                    {
                        revitSelectedElements.ElementsId.Add(guid);
                        continue;
                    }

                    if (GuidConverter.IsValidLongIfcGuid(guid))
                    {
                        ifcSelectedElements.ElementsId.Add(guid);
                        continue;
                    }
                }

                // Groups with no ids are left out, so a model whose selected ids match neither
                // format adds nothing.
                if (revitSelectedElements.ElementsId.Count > 0)
                {
                    revitSelectedElements.ElementsId = revitSelectedElements.ElementsId.Distinct().ToList();
                    selectedElementsInfo.SelectedElements.Add(revitSelectedElements);
                }

                if (ifcSelectedElements.ElementsId.Count > 0)
                {
                    ifcSelectedElements.ElementsId = ifcSelectedElements.ElementsId.Distinct().ToList();
                    selectedElementsInfo.SelectedElements.Add(ifcSelectedElements);
                }
            }

            return selectedElementsInfo;
        }

        #endregion

        #region Documents and Models

        /// <summary>
        /// Reads the model GUID from the JalsaBex category on the root item, creating and storing a
        /// new one when it is missing, and pairs it with a display name.
        /// </summary>
        public static DocumentId GetOrCreateModelUniqueId(this global::Autodesk.Navisworks.Api.Model model)
        {
            var id = model.RootItem.GetPropertyDisplayStringByDisplayName(JALSABEX_CATEGORY_NAME, JALSABEX_GUID_PROPERTY_NAME);

            // When the property is missing a fresh GUID is used for this call even if
            // CreateUserProperty does not store it.
            if (id == null)
            {
                id = Guid.NewGuid().ToString();
                CreateUserProperty(model.RootItem, JALSABEX_CATEGORY_NAME, JALSABEX_GUID_PROPERTY_NAME, id);
            }

            // A null source file name becomes an empty string here, which sends the code on to the
            // next fallback.
            var modelPath = GetPathWithoutInvalidCharacters(model.SourceFileName);

            if (string.IsNullOrEmpty(modelPath))
            {
                // Try to get the path of the nwc file
                modelPath = GetPathWithoutInvalidCharacters(model.FileName);
            }

            string name;

            // The name is the file name of the cleaned path; with no usable path it falls back to
            // the root item's display name.
            if (!string.IsNullOrEmpty(modelPath))
            {
                name = GetFileNameWithoutInvalidCharacters(Path.GetFileName(modelPath));
            }
            else
            {
                name = model.RootItem.DisplayName;
            }

            return new DocumentId(name, id);
        }

        /// <summary>
        /// Drops characters Path reports as invalid for paths; null input yields an empty string
        /// because new string receives a null array.
        /// </summary>
        public static string GetPathWithoutInvalidCharacters(string path)
        {
            var invalidChars = Path.GetInvalidPathChars();
            return new string(path?.Where(x => !invalidChars.Contains(x)).ToArray());
        }

        /// <summary>
        /// For an absolute URI such as one ending in model.nwd?v=2, the query is cut off first so
        /// the result is .nwd rather than an extension containing the query.
        /// </summary>
        public static string GetFileExtensionFromPath(string path)
        {
            if (Uri.IsWellFormedUriString(path, UriKind.Absolute))
            {
                // Check if absolute Uri contains parameters and remove it
                path = path.Split(QUERY_PARAMETER_CHAR)[0];
            }

            return Path.GetExtension(path);
        }

        private static string GetFileNameWithoutInvalidCharacters(string fileName)
        {
            var invalidChars = Path.GetInvalidFileNameChars();
            return new string(fileName?.Where(x => !invalidChars.Contains(x)).ToArray());
        }

        /// <summary>
        /// Adds a string property to a user-defined category on the item via COM, keeping any
        /// properties that category already holds.
        /// </summary>
        private static void CreateUserProperty(ModelItem item, string categoryName, string propertyName, string value)
        {
            var comState = global::Autodesk.Navisworks.Api.ComApi.ComApiBridge.State;

            var path = global::Autodesk.Navisworks.Api.ComApi.ComApiBridge.ToInwOaPath(item);
            // The GUI property node gives access to the item's user-defined property tabs through
            // COM.
            var guiPropertyNode = (global::Autodesk.Navisworks.Api.Interop.ComApi.InwGUIPropertyNode2)
                comState.GetGUIPropertyNode(path, true);

            var jalsaBexGuidProp = (global::Autodesk.Navisworks.Api.Interop.ComApi.InwOaProperty)
                comState.ObjectFactory(global::Autodesk.Navisworks.Api.Interop.ComApi.nwEObjectType.eObjectType_nwOaProperty, Type.Missing,
                    Type.Missing);
            jalsaBexGuidProp.name = propertyName;
            jalsaBexGuidProp.UserName = propertyName;
            jalsaBexGuidProp.value = value;

            // Looks for an existing user-defined category whose display name equals categoryName.
            var attribute = guiPropertyNode.GUIAttributes()
                .Cast<global::Autodesk.Navisworks.Api.Interop.ComApi.InwGUIAttribute2>()
                .FirstOrDefault(pVec => pVec.UserDefined && pVec.ClassUserName == categoryName);

            var properties = (global::Autodesk.Navisworks.Api.Interop.ComApi.InwOaPropertyVec)
                comState.ObjectFactory(global::Autodesk.Navisworks.Api.Interop.ComApi.nwEObjectType.eObjectType_nwOaPropertyVec, Type.Missing,
                    Type.Missing);

            // Existing properties are copied into the new vector so that writing it back keeps
            // them alongside the new one.
            var propExists = false;

            if (attribute != null)
            {
                foreach (global::Autodesk.Navisworks.Api.Interop.ComApi.InwOaProperty prop in attribute.Properties())
                {
                    // Finding the same property name stops the copy and blocks the write below, so
                    // an existing value is never overwritten.
                    if (prop.name == propertyName)
                    {
                        propExists = true;
                        break;
                    }

                    properties.Properties().Add(prop);
                }
            }

            // Nothing is written when the host is Navisworks Simulate or Manage 2025 or later, so
            // the model keeps no stored GUID there.
            if (!propExists && !IsNavisworksSimulate() && !IsNavisworksManage2025Plus())
            {
                properties.Properties().Add(jalsaBexGuidProp);
                // Index 1 is passed when the category already exists and 0 when it does not.
                guiPropertyNode.SetUserDefined(attribute != null ? 1 : 0, categoryName, categoryName, properties);
            }
        }

        public static void OutputItemCategoryProperties(ModelItem item, string categoryName)
        {
            foreach (DataProperty dataProperty in item.PropertyCategories.FindCategoryByName(categoryName).Properties)
            {
            }
        }

        /// <summary>
        ///     <description>
        ///         Deletes the specified model if it is still in
        ///         the session.
        ///     </description>
        ///     <param name="model">The Navisworks document model.</param>
        /// </summary>
        public static void DeleteModel(global::Autodesk.Navisworks.Api.Model model)
        {
            DeleteModels(new[] { model });
        }

        public static void OutputStopwatchElapsed(this Stopwatch stopwatch, string operationDescription = "", [CallerMemberName] string callerMemberName = "")
        {
        }

        /// <summary>
        ///     <description>
        ///         Deletes the specified model if it is still in
        ///         the session.
        ///     </description>
        ///     <param name="models">The collection of Navisworks document model/s.</param>
        /// </summary>
        public static void DeleteModels(IEnumerable<global::Autodesk.Navisworks.Api.Model> models)
        {
            // Returns at once when there are no models or every model is already disposed.
            if (!models.Any(m => !m.IsDisposed))
            {
                return;
            }

            var document = global::Autodesk.Navisworks.Api.Application.ActiveDocument;

            if (document != null)
            {
                // The current selection is copied so it can be put back after the models are
                // deleted.
                var currentSelection = document.CurrentSelection.CreateCopy();

                // Deletion works on the selection, so the models' root items are selected first
                // and DeleteSelectedFiles removes their files from the session.
                document.CurrentSelection.CopyFrom(models.Select(m => m.RootItem));

                if (!document.CurrentSelection.IsEmpty)
                {
                    global::Autodesk.Navisworks.Api.ComApi.ComApiBridge.State.DeleteSelectedFiles();
                }

                // Restores the selection the user had before the delete.
                document.CurrentSelection.CopyFrom(currentSelection);
            }
        }

        #endregion

        #region Sectioning

        /// <summary>
        /// Returns null unless box sectioning is active; otherwise exports the box center and size
        /// in meters and its rotation as Euler angles in degrees.
        /// </summary>
        public static SectionBox ExportSectionBoxModel(Document document, global::Autodesk.Navisworks.Api.Viewpoint viewpoint)
        {
            var clipPlaneSet = viewpoint.ClipPlanes;

            if (clipPlaneSet.Mode != global::Autodesk.Navisworks.Api.ClipPlaneSetMode.Box || !clipPlaneSet.Enabled)
            {
                return null;
            }

            global::Autodesk.Navisworks.Api.BoundingBox3D boundingBox = new global::Autodesk.Navisworks.Api.BoundingBox3D();
            global::Autodesk.Navisworks.Api.Rotation3D rotation = new global::Autodesk.Navisworks.Api.Rotation3D();

            // Fills the box and rotation objects created above with the clip set's oriented box.
            clipPlaneSet.GetOrientedBox(boundingBox, rotation);

            // Each Euler angle is converted from radians to degrees before export.
            global::Autodesk.Navisworks.Api.EulerAngleResult angle = rotation.ToEulerAngles();
            Point3D eulerAngles = new Point3D(angle.X.ToDegrees(), angle.Y.ToDegrees(), angle.Z.ToDegrees());

            return new SectionBox
            {
                Center = GetExportablePoint3D(document, boundingBox.Center),
                Rotation = eulerAngles,
                Size = GetExportablePoint3D(document, boundingBox.Size.ToPoint3D()),
            };
        }

        /// <summary>
        /// Maps the clip mode to the export mode; when keepSectioningWhenFilteringIssues is true a
        /// disabled set still reports its mode, e.g. a disabled Box gives SectionBox with the flag
        /// and Off without it.
        /// </summary>
        public static ViewpointClipMode ExportSectioningMode(global::Autodesk.Navisworks.Api.Viewpoint viewpoint, bool keepSectioningWhenFilteringIssues)
        {
            var clipPlaneSet = viewpoint.ClipPlanes;

            var mode = clipPlaneSet.Mode;
            var enabled = clipPlaneSet.Enabled;

            switch (mode)
            {
                case global::Autodesk.Navisworks.Api.ClipPlaneSetMode.Planes:
                    if (enabled || keepSectioningWhenFilteringIssues)
                        return ViewpointClipMode.ClipPlanes;
                    break;
                case global::Autodesk.Navisworks.Api.ClipPlaneSetMode.Box:
                    if (enabled || keepSectioningWhenFilteringIssues)
                        return ViewpointClipMode.SectionBox;
                    break;
            }
            return ViewpointClipMode.Off;
        }

        public static bool ExportLinked(global::Autodesk.Navisworks.Api.Viewpoint viewpoint)
        {
            var clipPlaneSet = viewpoint.ClipPlanes;

            return clipPlaneSet.Linked;
        }

        /// <summary>
        /// Returns null unless plane sectioning is on; otherwise exports only enabled slots, with
        /// the normal negated and the origin in meters.
        /// </summary>
        public static IList<ClipPlane> ExportClipPlanesModels(Document document, global::Autodesk.Navisworks.Api.Viewpoint viewpoint)
        {
            List<ClipPlane> clipPlanes = null;

            var clipPlaneSet = viewpoint.ClipPlanes;

            if (clipPlaneSet.Mode == global::Autodesk.Navisworks.Api.ClipPlaneSetMode.Planes && clipPlaneSet.Enabled)
            {
                clipPlanes = new List<ClipPlane>();

                for (var i = 0; i < CLIP_PLANES_COUNT; i++)
                {
                    var clipPlane = clipPlaneSet.Get(i);

                    if (clipPlane.Enabled)
                    {
                        // The exported direction points opposite the Navisworks plane normal.
                        var direction = clipPlane.Normal.Negate();
                        var location = clipPlane.Origin;
                        // Distance is copied as Navisworks reports it and is not divided by the
                        // unit factor the way the location is.
                        var distance = clipPlane.Distance;

                        var clipPlaneModel = new ClipPlane
                        {
                            Location = GetExportablePoint3D(document, location),
                            Direction = new Point3D(direction.X, direction.Y, direction.Z),
                            Enabled = true,
                            Distance = distance
                        };

                        clipPlanes.Add(clipPlaneModel);
                    }
                }
            }

            return clipPlanes;
        }

        /// <summary>
        /// Works for any mode while clipping is enabled and exports all six slots, each with its
        /// own Enabled flag.
        /// </summary>
        public static IList<ClipPlane> ExportEnabledClipPlanes(Document document, global::Autodesk.Navisworks.Api.Viewpoint viewpoint)
        {
            var clipPlaneSet = viewpoint.ClipPlanes;

            List<ClipPlane> clipPlanes = null;

            if (clipPlaneSet.Enabled)
            {
                clipPlanes = new List<ClipPlane>();

                // Unlike ExportClipPlanesModels, the normal is not negated and the origin stays in
                // document units.
                for (int i = 0; i < CLIP_PLANES_COUNT; i++)
                {
                    var clipPlane = clipPlaneSet.Get(i);

                    var direction = clipPlane.Normal;
                    var location = clipPlane.Origin;
                    var distance = clipPlane.Distance;

                    var clipPlaneModel = new ClipPlane
                    {
                        Location = new Point3D(location.X, location.Y, location.Z),
                        Direction = new Point3D(direction.X, direction.Y, direction.Z),
                        Enabled = clipPlane.Enabled,
                        Distance = distance
                    };

                    clipPlanes.Add(clipPlaneModel);
                }
            }

            return clipPlanes;
        }

        /// <summary>
        /// Signed distance of the plane from the origin: the dot product of location and direction
        /// divided by the direction's length.
        /// </summary>
        public static double CalculateClippingPlaneDistance(ClipPlane clipPlane)
        {
            var normDirection = new global::Autodesk.Navisworks.Api.Point3D(clipPlane.Direction.X.Value, clipPlane.Direction.Y.Value, clipPlane.Direction.Z.Value);
            var pointPlane = clipPlane.Location.ToNavisworksPoint3D();

            // Location (0, 0, 5) with direction (0, 0, 2) gives 10 / 2 = 5.
            var distance = (pointPlane.X * normDirection.X + pointPlane.Y * normDirection.Y + pointPlane.Z * normDirection.Z) / Math.Sqrt(Math.Pow(normDirection.X, 2) + Math.Pow(normDirection.Y, 2) + Math.Pow(normDirection.Z, 2));
            // A zero direction gives 0 / 0 = NaN, which is reported as 0.
            if (!double.IsNaN(distance))
            {
                return distance;
            }

            return 0;
        }

        /// <summary>
        /// Applies the section box to the active view, then has the overlay manager refresh its
        /// sectioning without using earlier state.
        /// </summary>
        public static void RestoreSectionBoxModel(Document document, SectionBox model)
        {
            RestoreSectionBoxModelInternal(document, model);
            OverlayRenderManager.Instance.UpdateSectioningWithoutPreviousState();
        }

        public static void RestoreCurrentSectioning()
        {
            OverlayRenderManager.Instance.RestoreSectioningInCurrentView();
        }

        /// <summary>
        /// Applies the planes as enabled, then refreshes overlay sectioning in the same way as
        /// RestoreSectionBoxModel.
        /// </summary>
        public static void RestoreClipPlanesModel(Document document, IList<ClipPlane> clipPlanes)
        {
            RestoreClipPlanesModelInternal(document, clipPlanes, isEnabled: true);
            OverlayRenderManager.Instance.UpdateSectioningWithoutPreviousState();
        }

        /// <summary>
        /// Unlike the other two restore wrappers, this one leaves the overlay manager untouched.
        /// </summary>
        public static void RestoreNavisworksClipPlanesModel(Document document, IList<ClipPlane> clipPlanes, bool linked)
        {
            RestoreNavisworksClipPlanesModelInternal(document, clipPlanes, linked);
        }

        private static bool IsNavisworksSimulate()
        {
            return global::Autodesk.Navisworks.Api.Application.Version.Runtime.IndexOf(
                       NAVISWORKS_SIMULATE_RUNTIME_NAME,
                       StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// True only for Manage runtimes whose product name has a year of 2025 or later, or no
        /// readable year at all.
        /// </summary>
        private static bool IsNavisworksManage2025Plus()
        {
            if (global::Autodesk.Navisworks.Api.Application.Version.Runtime.IndexOf(
                    NAVISWORKS_MANAGE_RUNTIME_NAME,
                    StringComparison.OrdinalIgnoreCase) < 0)
            {
                return false;
            }

            // Takes the first standalone four-digit number starting with 20 in the product name,
            // e.g. 2024 from a name ending in Manage 2024.
            var versionMatch = Regex.Match(
                global::Autodesk.Navisworks.Api.Application.Version.RuntimeProductName,
                @"\b(20\d{2})\b");

            // With 2024 the result is false and with 2026 it is true; a Manage name without a year
            // is treated as 2025 or later.
            return !versionMatch.Success || !int.TryParse(versionMatch.Groups[1].Value, out var year) || year >= 2025;
        }

        /// <summary>
        /// Each restore helper builds the clipping JSON from the model in the document's units,
        /// sets it on the active view, then asks for a full redraw so the change shows.
        /// </summary>
        private static void RestoreSectionBoxModelInternal(Document document, SectionBox sectionBox)
        {
            var json = sectionBox.ToJson(document);

            document.ActiveView.SetClippingPlanes(json);
            document.ActiveView.RequestDelayedRedraw(global::Autodesk.Navisworks.Api.ViewRedrawRequests.All);
        }

        private static void RestoreClipPlanesModelInternal(Document document, IList<ClipPlane> clipPlanes, bool isEnabled)
        {
            var json = clipPlanes.ToJson(document, isEnabled);

            document.ActiveView.SetClippingPlanes(json);
            document.ActiveView.RequestDelayedRedraw(global::Autodesk.Navisworks.Api.ViewRedrawRequests.All);
        }

        private static void RestoreNavisworksClipPlanesModelInternal(Document document, IList<ClipPlane> clipPlanes, bool linked)
        {
            var json = clipPlanes.FromNavisworksClipPlanesToJson(document, linked);

            document.ActiveView.SetClippingPlanes(json);
            document.ActiveView.RequestDelayedRedraw(global::Autodesk.Navisworks.Api.ViewRedrawRequests.All);
        }

        #endregion

        #region Selection

        /// <summary>
        /// Replaces the active document's current selection with the given items.
        /// </summary>
        public static void SelectModelItems(IEnumerable<ModelItem> modelItems)
        {
            global::Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentSelection.CopyFrom(modelItems);
        }

        #endregion
    }
}
