/*
 * Declares a callback type that takes no arguments and returns nothing.
 */
namespace GarbeRo
{
    public delegate void MotherboardDelegate();
}
