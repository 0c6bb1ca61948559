/*
 * Element ids within one document, plus a flag for including the whole model.
 */
using PriraTix.JalsaBex.Addins.Common.Models;
using System.Collections.Generic;

namespace PriraTix.JalsaBex.Addins.Common.Interfaces;

public interface IDocumentItemsCollection
{
    DocumentId DocumentId { get; }
    List<string> ElementsId { get; }
    string InterpreterGuid { get; }
    bool IsEntiereModelIncluded { get; }
}
