/*
 * Checks the promise library and the billing and dispatch glue that the game builds on.
 * FakeBilling serves BillingManager as both executor and persister, records each step, and holds
 * the purchase promise open until a test resolves or rejects it, so the tests see which steps run
 * before and after it settles. The dispatcher and store tests reset and step the engine, because
 * the dispatched work and the store callbacks run only when a frame passes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using RSG;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class LibrariesTests
{
    /// <summary>Billing back end for BillingManager: records each step; the purchase settles when the test says.</summary>
    private class FakeBilling : IBillingExecutor, IBillingPersister
    {
        public readonly List<string> Steps = new List<string>();
        /// <summary>
        /// One shared promise for every purchase. Settling it runs the rest of BuyBillingProduct's
        /// chain before Resolve or Reject returns.
        /// </summary>
        public readonly Promise<BillingProduct> Purchase = new Promise<BillingProduct>();
        public event Action<BillingProduct> DelayedPurchase = delegate { };

        public IPromise Initialize() { return Promise.Resolved(); }
        public IPromise<BillingProduct> InitiatePurchase(BillingProduct product) { Steps.Add("initiate"); return Purchase; }
        public IPromise<BillingProduct> PersistBillingProduct(BillingProduct product) { Steps.Add("persist"); return Promise<BillingProduct>.Resolved(product); }
        public IPromise<SoftProduct> PersistSoftProduct(SoftProduct product) { throw new NotSupportedException(); }
        public IPromise<BillingProduct> ConfirmPurchase(BillingProduct product) { Steps.Add("confirm"); return Promise<BillingProduct>.Resolved(product); }
    }

    private static readonly BillingProduct Gold = new BillingProduct("gold", BillingProductType.Consumable, 100);

    [Fact]
    public void ResolvedPurchaseChainRunsItsStepsInOrder()
    {
        var billing = new FakeBilling();
        BillingProduct bought = null;
        new BillingManager(billing, billing).BuyBillingProduct(Gold).Done(product => bought = product);
        // Until Purchase settles, only initiate has run.
        Assert.Equal(new[] { "initiate" }, billing.Steps);

        billing.Purchase.Resolve(Gold);

        // Resolving runs persist and then confirm, and Done receives the same product instance.
        Assert.Equal(new[] { "initiate", "persist", "confirm" }, billing.Steps);
        Assert.Same(Gold, bought);
    }

    [Fact]
    public void RejectionSkipsTheThenStepsAndReachesDone()
    {
        var billing = new FakeBilling();
        Exception failure = null;
        new BillingManager(billing, billing).BuyBillingProduct(Gold).Done(product => Assert.Fail("resolved"), error => failure = error);
        var declined = new Exception("declined");

        billing.Purchase.Reject(declined);

        Assert.Same(declined, failure);
        // The rejection skips persist and confirm and reaches Done's error handler as the same
        // exception object.
        Assert.Equal(new[] { "initiate" }, billing.Steps);
    }

    [Fact]
    public void ThenWithRejectionHandlerPassesTheSameExceptionOnAndDoneWithoutOneRethrows()
    {
        var source = new Promise<int>();
        Exception handled = null, passedOn = null;
        source.Then(value => { }, error => handled = error).Done(value => { }, error => passedOn = error);
        var failure = new InvalidOperationException("failed");

        source.Reject(failure);

        Assert.Same(failure, handled);
        Assert.Same(failure, passedOn);
        // source is already rejected here, so a Done with no rejection handler throws that same
        // exception from the call itself.
        Assert.Same(failure, Assert.Throws<InvalidOperationException>(() => source.Then(value => { }).Done(value => { })));
    }

    private class DispatchingInFirstFrame : MonoBehaviour
    {
        public bool Ran;

        private void Update()
        {
            // Dispatches from inside frame 1's Update, on the main thread.
            if (Time.frameCount == 1) UnityThreadHelper.Dispatcher.Dispatch(() => Ran = true);
        }
    }

    [Fact]
    public void DispatchedActionRunsOnTheMainThreadAtTheNextFrame()
    {
        Engine.Reset();
        var earlier = new GameObject("earlier").AddComponent<DispatchingInFirstFrame>();
        UnityThreadHelper.EnsureHelper();
        int mainThread = Environment.CurrentManagedThreadId;
        int ranOn = 0;
        var worker = new Thread(() => UnityThreadHelper.Dispatcher.Dispatch(() => ranOn = Environment.CurrentManagedThreadId));
        worker.Start();
        worker.Join();
        // Work dispatched from another thread waits for the next Step and then runs on the test's
        // thread.
        Assert.Equal(0, ranOn);

        Engine.Step();

        Assert.Equal(mainThread, ranOn);
        // Work dispatched during frame 1's Update does not run in that frame; it runs one Step
        // later.
        Assert.False(earlier.Ran);
        Engine.Step();
        Assert.True(earlier.Ran);
    }

    [Fact]
    public void StorePurchaseAnswersUnpaidUnlessTheTestPays()
    {
        Engine.Reset();
        UnityThreadHelper.EnsureHelper();
        var provider = new ProductProvider();
        var product = provider.GetBillingProducts()[0];
        var executor = new BillingExecutor(provider);
        bool initialized = false;
        executor.Initialize().Done(() => initialized = true);
        Engine.Step();
        // Initialization completes only after a frame has been stepped.
        Assert.True(initialized);

        Exception failure = null;
        executor.InitiatePurchase(product).Done(bought => Assert.Fail("paid"), error => failure = error);
        Engine.Step();
        // Without TestPays the store declines the purchase, and the error message names
        // PaymentDeclined.
        Assert.Contains("PaymentDeclined", failure.Message);

        BillingProduct paid = null;
        UnityPurchasing.TestPays = true;
        try
        {
            executor.InitiatePurchase(product).Done(bought => paid = bought);
            Engine.Step();
        }
        finally
        {
            // TestPays is static, so it is turned off in finally so that later tests see unpaid
            // purchases again.
            UnityPurchasing.TestPays = false;
        }
        // A paid purchase hands back the same product instance that was requested.
        Assert.Same(product, paid);
    }
}
