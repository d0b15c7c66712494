/*
 * Sides and corners a radius can apply to. None is 0, the default value of an unset field.
 */
namespace ElneTo.HierarchicalTableView
{    
    public enum RadiusType
    {
        None = 0,
        Left = 1,
        Top = 2,
        Right = 3,
        Bottom = 4,
        TopLeft = 5,
        TopRight = 6,
        BottomRight = 7,
        BottomLeft = 8
    }
}
