/*
 * Supplies known types for IExternalService2, whose ServiceKnownType attribute names GetTypes. It
 * loads two assemblies by name and keeps every type carrying DataContractAttribute, so concrete
 * classes behind the contract's interfaces can be serialized; if either assembly fails to load,
 * Assembly.Load throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	internal static class NastyHack
	{
		public static IEnumerable<Type> GetTypes(ICustomAttributeProvider provider)
		{
			var types = new List<Type>();
			types.AddRange(LoadKnownTypes("PriraTix.JalsaBex.Data.ExternalServiceObjects"));
			types.AddRange(LoadKnownTypes("PriraTix.JalsaBex.Data.Exceptions"));
			return types;
		}

		private static IEnumerable<Type> LoadKnownTypes(string assemblyName)
		{
			var knownTypes = Assembly.Load(assemblyName).GetTypes().Where(type => Attribute.GetCustomAttributes(type).Any(attribute => attribute is DataContractAttribute)).ToList();
			// ICollection<IIssue> carries no DataContractAttribute, so the filter misses it; it is
			// appended once per loaded assembly.
			knownTypes.Add(typeof(ICollection<IIssue>));
			return knownTypes;
		}
	}
}
