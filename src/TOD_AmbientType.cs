/// The ambient lighting type.
/// Defines the color source for ambient lighting.
public enum TOD_AmbientType
{
    /// Ambient lighting is not controlled by TOD.
    None,

    /// Single ambient light color.
    Color,

    /// Three color gradient.
    Gradient,

    /// Spherical harmonics.
    Spherical
}
