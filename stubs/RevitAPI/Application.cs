// Stand-in for the Revit API's application, attributes, events, exceptions and creation objects (RevitAPI.dll; not served here): plain objects whose events the host raises.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public string Username { get; set; } = string.Empty;

        public string LoginUserId { get; set; } = string.Empty;

        public string VersionNumber { get; set; } = "2025";

        public string SubVersionNumber { get; set; } = "2025.0";

        public string VersionName { get; set; } = "Autodesk Revit 2025";

        public string VersionBuild { get; set; } = string.Empty;

        public List<Document> Documents { get; } = new List<Document>();

        public event EventHandler<DocumentSavingEventArgs> DocumentSaving;

        public event EventHandler<DocumentSavingAsEventArgs> DocumentSavingAs;

        public event EventHandler<DocumentSynchronizingWithCentralEventArgs> DocumentSynchronizingWithCentral;

        /// <summary>
        /// Revit raises these events itself, but in this stub they fire only when a test calls
        /// these Raise methods.
        /// </summary>
        public void RaiseDocumentSaving(Document document) => DocumentSaving?.Invoke(this, new DocumentSavingEventArgs(document));

        public void RaiseDocumentSavingAs(Document document) => DocumentSavingAs?.Invoke(this, new DocumentSavingAsEventArgs(document));

        public void RaiseDocumentSynchronizingWithCentral(Document document) => DocumentSynchronizingWithCentral?.Invoke(this, new DocumentSynchronizingWithCentralEventArgs(document));
    }

    public class ControlledApplication
    {
        public ControlledApplication(Application application)
        {
            Application = application;
        }

        internal Application Application { get; }

        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized;

        /// <summary>Raised by the host once it has started: the sender is the application.</summary>
        public void RaiseApplicationInitialized() => ApplicationInitialized?.Invoke(Application, new ApplicationInitializedEventArgs());
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class RevitAPIEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Revit's pre-event arguments let a handler cancel a cancellable event such as a save, but
    /// these carry only the document and offer no way to cancel.
    /// </summary>
    public class RevitAPIPreDocEventArgs : RevitAPIEventArgs
    {
        public RevitAPIPreDocEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }

    public class DocumentSavingEventArgs : RevitAPIPreDocEventArgs
    {
        public DocumentSavingEventArgs(Document document)
            : base(document)
        {
        }
    }

    public class DocumentSavingAsEventArgs : RevitAPIPreDocEventArgs
    {
        public DocumentSavingAsEventArgs(Document document)
            : base(document)
        {
        }
    }

    public class DocumentSynchronizingWithCentralEventArgs : RevitAPIPreDocEventArgs
    {
        public DocumentSynchronizingWithCentralEventArgs(Document document)
            : base(document)
        {
        }
    }

    public class ApplicationInitializedEventArgs : RevitAPIEventArgs
    {
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        Manual = 1,
        ReadOnly = 2,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
            Mode = mode;
        }

        public TransactionMode Mode { get; }
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class ApplicationException : System.ApplicationException
    {
        public ApplicationException(string message)
            : base(message)
        {
        }
    }

    public class InvalidObjectException : ApplicationException
    {
        public InvalidObjectException(string message)
            : base(message)
        {
        }
    }

    public class InvalidOperationException : ApplicationException
    {
        public InvalidOperationException(string message)
            : base(message)
        {
        }
    }

    public class OperationCanceledException : ApplicationException
    {
        public OperationCanceledException(string message)
            : base(message)
        {
        }
    }
}

namespace Autodesk.Revit.Creation
{
    public class Application
    {
    }

    /// <summary>Creates elements in its document.</summary>
    public class Document
    {
        private readonly DB.Document document;

        internal Document(DB.Document document)
        {
            this.document = document;
        }

        /// <summary>
        /// Revit refuses to create an instance outside an open transaction, but this stub creates
        /// one at any time and gives it empty parameters named after the family's instance
        /// parameter names.
        /// </summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, DB.Structure.StructuralType structuralType)
        {
            if (!symbol.IsActive)
            {
                throw new Exceptions.ArgumentException("The symbol is not active.");
            }

            var instance = new FamilyInstance { Symbol = symbol, Location = new LocationPoint(location), Name = symbol.Name, Category = symbol.Category };
            instance.Parameters.AddRange(symbol.Family.InstanceParameterNames.Select(name => new Parameter(name)));
            return document.Add(instance);
        }
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class ArgumentException : ApplicationException
    {
        public ArgumentException(string message)
            : base(message)
        {
        }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType
    {
        NonStructural,
        Beam,
        Brace,
        Column,
        Footing,
        UnknownFraming,
    }
}

namespace Autodesk.Revit.DB.Visual
{
    internal static class NamespaceMarker
    {
    }
}
