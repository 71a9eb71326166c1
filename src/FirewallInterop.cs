using System.Runtime.InteropServices;

namespace FirewallInterop
{
    public enum RuleDirection
    {
        NET_FW_RULE_DIR_IN = 1,
        NET_FW_RULE_DIR_OUT = 2
    }

    public enum RuleAction
    {
        NET_FW_ACTION_BLOCK = 0
    }

    [ComImport, Guid("AF230D27-BABA-4E42-ACED-F524F22CFCE2"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IFirewallRule
    {
        [DispId(1)]
        string Name { get; set; }

        [DispId(2)]
        string Description { get; set; }

        [DispId(3)]
        string ApplicationName { get; set; }

        [DispId(11)]
        RuleDirection Direction { get; set; }

        [DispId(13)]
        string InterfaceTypes { get; set; }

        [DispId(14)]
        bool Enabled { get; set; }

        [DispId(18)]
        RuleAction Action { get; set; }
    }

    [ComImport, Guid("9C4C6277-5027-441E-AFAE-CA1F542DA009"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IFirewallRules
    {
        [DispId(2)]
        void Add(IFirewallRule rule);
    }

    [ComImport, Guid("98325047-C671-4174-8D81-DEFCD3F03186"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IFirewallPolicy
    {
        [DispId(7)]
        IFirewallRules Rules { get; }
    }
}
