// The members of the Windows Firewall type library (hnetcfg.dll) that MainForm calls, declared
// here because the dotnet SDK cannot import a COM reference.
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    /// <summary>
    /// Direction is sent to the firewall as these raw numbers, so 1 must stay inbound and 2
    /// outbound.
    /// </summary>
    public enum NET_FW_RULE_DIRECTION_
    {
        NET_FW_RULE_DIR_IN = 1,
        NET_FW_RULE_DIR_OUT = 2
    }

    /// <summary>
    /// Only blocking is declared; the firewall reads 0 as the block action.
    /// </summary>
    public enum NET_FW_ACTION_
    {
        NET_FW_ACTION_BLOCK = 0
    }

    /// <summary>
    /// Members of these dispatch interfaces are called through IDispatch by DispId, so each ID must
    /// match the type library, while member order and omitted members have no effect.
    /// </summary>
    [ComImport, Guid("AF230D27-BABA-4E42-ACED-F524F22CFCE2"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwRule
    {
        [DispId(1)]
        string Name { get; set; }

        [DispId(2)]
        string Description { get; set; }

        [DispId(3)]
        string ApplicationName { get; set; }

        [DispId(11)]
        NET_FW_RULE_DIRECTION_ Direction { get; set; }

        [DispId(13)]
        string InterfaceTypes { get; set; }

        [DispId(14)]
        bool Enabled { get; set; }

        [DispId(18)]
        NET_FW_ACTION_ Action { get; set; }
    }

    [ComImport, Guid("9C4C6277-5027-441E-AFAE-CA1F542DA009"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwRules
    {
        /// <summary>
        /// Adding a configured rule here places it in the policy's rule set.
        /// </summary>
        [DispId(2)]
        void Add(INetFwRule rule);
    }

    /// <summary>
    /// Rules returns the collection whose Add takes the rule objects built from INetFwRule.
    /// </summary>
    [ComImport, Guid("98325047-C671-4174-8D81-DEFCD3F03186"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwPolicy2
    {
        [DispId(7)]
        INetFwRules Rules { get; }
    }
}
