namespace Example
{
    public static class NightScene
    {
        public static void Build() { }
    }
}
