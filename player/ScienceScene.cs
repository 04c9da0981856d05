namespace Player
{
    // The Science location scene.
    public static class ScienceScene
    {
        public static void Build()
        {
            Location.Build<ScienceScreen>("science");
        }
    }
}
