// Stand-in for Unity IAP's MiniJSON namespace (UnityEngine.Purchasing.MiniJSON): the game imports it
// but uses nothing from it.
namespace UnityEngine.Purchasing.MiniJSON
{
}
