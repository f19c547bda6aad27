namespace Example
{
    public static class DeskScene
    {
        public static void Build(bool plainCamera) { }
    }
}
