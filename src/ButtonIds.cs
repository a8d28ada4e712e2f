/*
 * Names of UI buttons and input axes, kept in one place so callers use these fields instead of
 * repeating the literals.
 */
namespace NordeNex {
    public class ButtonIds {
        // UI button IDs
        public static string Confirm = "Confirm";
        public static string Cancel = "Cancel";
        public static string Pause = "Pause";

        // Control axes
        public static string HorizontalAxis = "Horizontal";
        public static string VerticalAxis = "Vertical";
    }
}
