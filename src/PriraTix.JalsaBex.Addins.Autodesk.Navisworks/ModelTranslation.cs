/*
 * Holds a document, a model and an offset. ApplyTranslation replaces the model root item's
 * permanent transform with a pure translation by that offset, and does nothing once the model is
 * disposed.
 */
using Autodesk.Navisworks.Api;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks
{
  internal class ModelTranslation
  {
    private readonly Model model;
    private readonly Vector3D vector;
    private readonly Document document;

    public ModelTranslation(Document document,
      Model model,
      Vector3D vector)
    {
      this.document = document;
      this.model = model;
      this.vector = vector;
    }

    public void ApplyTranslation()
    {
      if (!model.IsDisposed)
        document.Models.OverridePermanentTransform(new[] { model.RootItem }, Transform3D.CreateTranslation(vector),
          true);
    }
  }
}
