// Stand-in for the Revit API's element collector and filters (Autodesk.Revit.DB, RevitAPI.dll; not served here): filters the document's in-memory elements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> elements;

        public FilteredElementCollector(Document document)
        {
            elements = document.Elements.ToList();
        }

        public FilteredElementCollector(Document document, ElementId viewId)
            : this(document)
        {
            var view = (View)document.GetElement(viewId);
            elements = elements.Where(e => !(e is ElementType) && !(e is View) && view.Shows(e));
        }

        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds)
            : this(document)
        {
            elements = elements.Where(e => elementIds.Contains(e.Id));
        }

        private FilteredElementCollector Where(Func<Element, bool> predicate)
        {
            elements = elements.Where(predicate);
            return this;
        }

        public FilteredElementCollector OfClass(Type type) => Where(type.IsInstanceOfType);

        public FilteredElementCollector OfCategory(BuiltInCategory category) => Where(e => e.Category != null && e.Category.Id.Value == (long)category);

        public FilteredElementCollector WhereElementIsElementType() => Where(e => e is ElementType);

        public FilteredElementCollector WhereElementIsNotElementType() => Where(e => !(e is ElementType));

        public FilteredElementCollector WhereElementIsViewIndependent() => Where(e => !(e is View));

        public FilteredElementCollector WherePasses(ElementFilter filter) => Where(filter.PassesElement);

        public FilteredElementCollector Excluding(ICollection<ElementId> ids) => Where(e => !ids.Contains(e.Id));

        /// <summary>
        /// Revit throws when a collector with no filter applied is read, but this stub returns
        /// every element of the document instead.
        /// </summary>
        public IList<Element> ToElements() => elements.ToList();

        public ICollection<ElementId> ToElementIds() => elements.Select(e => e.Id).ToList();

        public IEnumerator<Element> GetEnumerator() => elements.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class ElementFilter
    {
        public abstract bool PassesElement(Element element);
    }

    public class ElementMulticategoryFilter : ElementFilter
    {
        private readonly ICollection<ElementId> categoryIds;
        private readonly bool inverted;

        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds, bool inverted)
        {
            this.categoryIds = categoryIds;
            this.inverted = inverted;
        }

        /// <summary>An element without a category counts as one of the invalid category (-1).</summary>
        public override bool PassesElement(Element element) =>
            categoryIds.Contains(element.Category?.Id ?? ElementId.InvalidElementId) != inverted;
    }
}
