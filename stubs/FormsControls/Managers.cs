// Stand-in for FormsControls: FormsControls.Touch.Manager.Touch.SetService and FormsControls.Character.Manager.Touch.SetService.
namespace FormsControls.Touch.Manager
{
    /// <summary>Keeps the touch service the app hands over.</summary>
    public static class Touch
    {
        public static object Service { get; private set; }

        public static void SetService(object service)
        {
            Service = service;
        }
    }
}

namespace FormsControls.Character.Manager
{
    /// <summary>Keeps the character service the app hands over.</summary>
    public static class Touch
    {
        public static object Service { get; private set; }

        public static void SetService(object service)
        {
            Service = service;
        }
    }
}
