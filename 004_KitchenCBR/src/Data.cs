namespace KitchenCBR
{
    /// <summary>
    /// Enums used to denote different shapes of kitchen rooms and set-ups
    /// </summary>
    public enum KitchenShape
    {
        /// <summary>
        /// Only ONE_WALL and L are scored by SimpleUtilityMeasurer; the other shapes yield a
        /// utility of 0.
        /// </summary>
        ONE_WALL, TWO_WALL, L, U, G
    }

    /// <summary>
    /// Different appliances indexed with a number which can be used to generate unique GUID's for them
    /// </summary>
    public enum ApplianceType
    {
        /// <summary>
        /// Values are spaced by ten so that numbers between them stay free; Sink and Other stand
        /// apart.
        /// </summary>
        Undefined = 0,
        Oven = 10,
        Dishwasher = 20,
        Microwave = 30,
        Refrigerator = 40,
        Steamer = 50,
        WineCooler = 60,
        WarmingVacuumDrawer = 70,
        CoffeeMachine = 80,
        Dryer = 90,
        WashingMachine = 100,
        ControlPanel = 110,
        CookerTop = 120,
        Hood = 130,
        Sink = 500,
        Other = 1000
    }
}
