namespace Player
{
    // The Performance location scene.
    public static class PerformanceScene
    {
        public static void Build()
        {
            Location.Build<PerformanceScreen>("performance");
        }
    }
}
