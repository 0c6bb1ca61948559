/*
 * Entity with an optional id and display, full and search names.
 */
namespace PriraTix.JalsaBex.Addins.Common.Interfaces;

public interface INotifiableEntity
{
    int? Id { get; }

    string DisplayName { get; }

    string FullName { get; }

    string SearchName { get; }
}
