public static class UI
{
    public const int LAYER_UI = 5; // the engine's built-in UI layer
}
