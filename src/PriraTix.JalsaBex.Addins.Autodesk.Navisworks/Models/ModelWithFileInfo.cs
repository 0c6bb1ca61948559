/*
 * Pairs a Navisworks model with its file name and a translation point, and disposes both native
 * objects through the standard dispose pattern.
 */
using System;
using Autodesk.Navisworks.Api;
using JalsaBex.Common.Guards;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models
{
    internal class ModelWithFileInfo : IDisposable
    {
        public Model Model { get; set; }

        public string Filename { get; set; }

        public Point3D Translation { get; set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing this object also disposes Translation and Model, so neither may be
                // used once it is disposed.
                Translation.Dispose();
                Model.Dispose();
            }
        }
    }
}
