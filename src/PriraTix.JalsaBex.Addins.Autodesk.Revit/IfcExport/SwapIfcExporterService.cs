/*
 * Makes the add-in's IFC exporter server the active one for the built-in IFC exporter service, for
 * the lifetime of this object. The constructor records the previously active server ID and
 * switches servers. Dispose restores that server, falls back to the default server if restoring
 * throws, and then disposes the service.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Autodesk.Revit.DB.ExternalService;
using static Autodesk.Revit.DB.ExternalService.ExternalServices;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.IfcExport;

public sealed class SwapIfcExporterService : IDisposable
{
	private readonly SingleServerService? service;

	private Guid? activeServerId;

	public SwapIfcExporterService()
	{
		try
		{
			service = ExternalServiceRegistry.GetService(BuiltInExternalServices.IFCExporterService) as SingleServerService;
			if (service != null)
			{
				activeServerId = service.GetActiveServerId();
				service.SetActiveServer(IfcExporterWrapper.ServerId);
			}
		}
		catch (Exception inner)
		{
			// Any failure during lookup or switching is wrapped, so callers see a single exception
			// type.
			throw new IfcExporterException("An exception occurred while trying to active the Telrevex Konekt IFC exporter server.", inner);
		}
		if (service == null)
		{
			throw new IfcExporterException("The Telrevex Konekt IFC exporter service was not found.");
		}
	}

	public void Dispose()
	{
		if (service == null)
		{
			return;
		}
		if (activeServerId.HasValue)
		{
			try
			{
				service.SetActiveServer(activeServerId.Value);
			}
			catch
			{
				// Failures in the fallback are swallowed as well, so the restore step never throws
				// out of Dispose.
				try
				{
					service.SetActiveServer(service.GetDefaultServerId());
				}
				catch
				{
				}
			}
		}
		service.Dispose();
	}
}
