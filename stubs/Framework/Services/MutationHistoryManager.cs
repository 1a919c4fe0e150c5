// Stand-in for the framework's Core.Utils.MutationHistoryManager: applies bank transactions to the saved balance.
using Core.Events;
using Kanga.Market;

namespace Core.Utils
{
    public class MutationHistoryManager : MonoSingleton<MutationHistoryManager>
    {
        public void DoBankTransaction(string currency, int amount, string reason)
        {
            int newBalance = BankManager.Instance.GetCurrencyBalance(currency) + amount;
            BankManager.Instance.SetCurrencyBalance(currency, newBalance);
            CurrencyEvents.SendCurrencyUpdatedEvent(newBalance);
        }
    }
}
