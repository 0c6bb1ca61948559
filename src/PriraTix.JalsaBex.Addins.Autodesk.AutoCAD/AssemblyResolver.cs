using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using PriraTix.JalsaBex.Addins.Common.Views.Controls;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD //NOSONAR
{
	public class AssemblyResolver
	{
		private readonly string[] assembliesList;

		private AssemblyResolver(Assembly addinAssembly)
		{
			var dirPath = GetAssemblyDirectory(addinAssembly);
			// Snapshot of the add-in folder taken once; DLLs added to it later are never seen by
			// the handler.
			assembliesList = Directory.GetFiles(dirPath, "*.dll");

			// Subscribe before loading references so any reference the runtime cannot find on its
			// own falls back to the add-in folder.
			AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainOnAssemblyResolve;
			LoadAllReferencedAssemblies(addinAssembly);
		}

		private static string GetAssemblyDirectory(Assembly assembly)
		{
			return Path.GetDirectoryName(assembly.Location);
		}

		public static void Initialize(Assembly addinAssembly)
		{
			// reason: resolver is still in use
#pragma warning disable IDE0059 // Unnecessary assignment of a value
			var assemblyResolver = new AssemblyResolver(addinAssembly);
#pragma warning restore IDE0059
		}

		private Assembly CurrentDomainOnAssemblyResolve(object sender, ResolveEventArgs args)
		{
			var targetAssembly = args.Name.Split(',').First();
			// just to make sure only dlls without builds or cultures are loaded, we need to make sure to load the asssemblyFile with the correct name
			var assemblyFile = assembliesList.FirstOrDefault(a => (Path.GetFileNameWithoutExtension(a) ?? "").Equals(targetAssembly, StringComparison.OrdinalIgnoreCase));

			Assembly assembly = null;
			if (assemblyFile != null)
			{
				TryLoadAssemblyFromFile(assemblyFile, targetAssembly, out assembly);
			}

			// Null tells the runtime this handler could not resolve the name.
			return assembly;
		}

		private static void TryLoadAssemblyFromFile(string file, string assemblyName, out Assembly assembly)
		{
			assembly = null;
			try
			{
				// Assembly.LoadFile accepts only absolute paths.
				file = new FileInfo(file).FullName;
				// If AssemblyName gets loaded by host, Loading it again will not resolve the assembly, but return it.
				// We have to check this, if there is an other version requested
				if (AssemblyName.GetAssemblyName(file).Name == assemblyName)
				{
					assembly = Assembly.LoadFile(file);
				}
			}
			catch
			{
				// ignored
			}
		}

		private static void LoadAllReferencedAssemblies(Assembly addinAssembly)
		{
			var referencedAssemblies = addinAssembly.GetReferencedAssemblies().ToList();
			// Loads the references of the add-in and the common library up front; a failing load
			// is swallowed so the rest still load.
			referencedAssemblies.AddRange(typeof(JalsaBexUserControl).Assembly.GetReferencedAssemblies());
			foreach(var referencedAssembly in referencedAssemblies)
			{
				try
				{
					Assembly.Load(referencedAssembly.FullName);
				}
				catch (Exception)
				{
					//ignored
				}
			}
		}
	}
}
