using System;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit
{
    /// <summary>
    /// Allows unit tests to detect whether a test is running in Revit context.
    /// Unit test framework must not load the Autodesk.Revit.UI assembly, otherwise the current test assembly will be excluded from the parallel test execution.
    /// A valid sample is RevitExecutionScope.IsActive.
    /// </summary>
    public sealed class RevitExecutionScope : IDisposable
    {
		public UIApplication UiApplication { get; set; }
		/// <summary>
		/// Scopes nest. The most recently created scope that has not been disposed is Current.
		/// </summary>
		private static readonly Stack<RevitExecutionScope> scopeStack = new Stack<RevitExecutionScope>();
        public string Id { get; }

        /// <summary>
        /// Without an explicit id, the caller's source file path is used.
        /// </summary>
        public RevitExecutionScope(UIApplication uiApplication, [CallerFilePath] string id = null)
        {
            this.Id = id;
            UiApplication = uiApplication;
            scopeStack.Push(this);
        }

        public static bool IsActive => Current != null;

        public static RevitExecutionScope Current => scopeStack.Count == 0 ? null : scopeStack.Peek();

        public void Dispose()
        {
            // This pops the top scope, which is not necessarily this one. Scopes must be disposed
            // in reverse creation order, and disposing with an empty stack throws.
            scopeStack.Pop();
        }
    }
}
