/*
 * Holds the phase ID chosen for IFC export and turns it into display text. The document's last
 * phase serves as the fallback default.
 */
using Autodesk.Revit.DB;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.IfcExport;

public class IfcPhaseAttributes
{
	private readonly Document document;

	public ElementId PhaseId { get; set; }

	public string GetDefaultPhaseName()
	{
		PhaseArray? phases = document.Phases;
		if (phases == null || phases.Size == 0)
		{
			return "";
		}
		// With phases A, B and C, the default name is C; with no phases, it is an empty string.
		return phases[phases.Size - 1].Name;
	}

	public bool Validate()
	{
		if (PhaseId == ElementId.InvalidElementId)
		{
			return false;
		}
		return document.GetElement(PhaseId) is Phase;
	}

	public IfcPhaseAttributes(ElementId phaseId, Document document)
	{
		PhaseId = phaseId;
		this.document = document;
	}

	public override string ToString()
	{
		Element element = document.GetElement(PhaseId);
		if (element is Phase)
		{
			return element.Name;
		}
		// Any ID that does not resolve to a Phase, including InvalidElementId, shows the
		// default-phase format filled with the last phase's name.
		return string.Format(IFCExporterUIOverride_Resources.DefaultPhase, GetDefaultPhaseName());
	}
}
