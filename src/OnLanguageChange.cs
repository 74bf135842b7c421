/// <summary>
/// Marks a component that refreshes its texts when the language changes. Implementers declare
/// their own OnLanguageChange() method; the interface cannot, since a member may not carry the
/// name of its enclosing type.
/// </summary>
public interface OnLanguageChange
{
}
