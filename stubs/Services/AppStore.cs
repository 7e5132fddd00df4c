// Stand-in for the app store (in-app purchases): every purchase answers unpaid and every restore restores nothing, unless a test's own call says otherwise.
using System;
using System.Collections.Generic;

namespace Services
{
    public static class AppStore
    {
        private static readonly List<string> owned = new List<string>();
        private static bool paidForTest;

        /// <summary>
        /// A test's own call: from now on purchases are paid (true) or not (false).
        /// </summary>
        public static void AnswerPaidForTest(bool paid)
        {
            paidForTest = paid;
        }

        /// <summary>
        /// The store answers at the next frame-loop pass (Engine.OnFrame, never inside this call):
        /// onResult(false, "payment declined"); or, after AnswerPaidForTest(true), onResult(true, null),
        /// and the product is owned from then on.
        /// </summary>
        public static void Purchase(string productId, Action<bool, string> onResult)
        {
            bool paid = paidForTest;
            if (paid && !owned.Contains(productId))
            {
                owned.Add(productId);
            }
            Collector.Later(() => onResult(paid, paid ? null : "payment declined"));
        }

        /// <summary>
        /// The store answers at the next frame-loop pass with the products owned: none unless a test made
        /// a purchase pay.
        /// </summary>
        public static void Restore(Action<string[]> onRestored)
        {
            string[] ids = owned.ToArray();
            Collector.Later(() => onRestored(ids));
        }
    }
}
