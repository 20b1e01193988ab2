/*
 * Tests standalone helpers one at a time: the growing batch size of TakeCounter, NavigationManager
 * lookups keyed by Guid, symmetric encryption and hashing in SymmCrypto, Retry.Do with a time
 * limit, and brace escaping for format strings. No state is shared between the tests, and each
 * builds its own objects.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Xunit;
using ZALNERO.Atlas.Interface;
using ZALNERO.Atlas.Tools;
using ZALNERO.Atlas.Tools.Search;
using ZALNERO.Atlas.Tools.Settings;

namespace ZALNERO.Atlas.Tests
{
    public class ToolsTests
    {
        [Fact]
        public void TakeCounterDoublesWithinTheLatencyCapsAt100AndFallsBackAfterAPause()
        {
            var counter = new TakeCounter(TimeSpan.FromSeconds(5));
            // Calls in quick succession start at 20, double each time and stop at 100.
            Assert.Equal(new[] { 20, 40, 80, 100, 100 }, new[] { counter.GetTakeCount(), counter.GetTakeCount(), counter.GetTakeCount(), counter.GetTakeCount(), counter.GetTakeCount() });

            // With a 20 ms latency, a 60 ms pause before the first call gives the lower count of
            // 10.
            var slow = new TakeCounter(TimeSpan.FromMilliseconds(20));
            Thread.Sleep(60);
            Assert.Equal(10, slow.GetTakeCount());
        }

        /// <summary>
        /// One object serves as both the logic and the model, so both lookups below must return the
        /// same instance.
        /// </summary>
        private class Navigation : INavigationLogic, INavigationModel
        {
            public Navigation(Guid id) => Id = id;

            public Guid Id { get; }

            public IViewNavigatorTreeItem CurrentNavigationItem { get; set; }

            public IViewNavigatorTreeItem NavigationRoot { get; set; }

            public event EventHandler CurrentNavigationItemChanged;

            public event PropertyChangedEventHandler PropertyChanged;
        }

        [Fact]
        public void NavigationManagerAddsFindsAndRemovesANavigation()
        {
            var manager = new NavigationManager();
            var navigation = new Navigation(KnownNavigation.Gdt);
            manager.AddNavigation(navigation, navigation);

            Assert.Same(navigation, manager.GetNavigationLogic(KnownNavigation.Gdt));
            Assert.Same(navigation, manager.GetNavigationModel(KnownNavigation.Gdt));
            // An Id that was never added returns null rather than throwing.
            Assert.Null(manager.GetNavigationLogic(KnownNavigation.Modules));

            Assert.True(manager.RemoveNavigation(KnownNavigation.Gdt));
            Assert.Null(manager.GetNavigationModel(KnownNavigation.Gdt));
            // Removing an Id a second time returns false.
            Assert.False(manager.RemoveNavigation(KnownNavigation.Gdt));
        }

        [Fact]
        public void SymmCryptoEncryptsAndDecryptsWithAKeyAndIvAndHashGivesTheSha1Hex()
        {
            var key = Convert.ToBase64String(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 });
            var iv = Convert.ToBase64String(new byte[] { 16, 15, 14, 13, 12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1 });
            // Key and IV are given as Base64 text of 16 bytes each.
            var crypto = new SymmCrypto(SymmCrypto.SymmProvEnum.AES, key, iv);

            var secret = crypto.Encrypt("Server=db;Password=geheim");
            Assert.NotEqual("Server=db;Password=geheim", secret);
            Assert.Equal("Server=db;Password=geheim", crypto.Decrypt(secret));
            // Empty input returns empty text without encrypting.
            Assert.Equal(string.Empty, crypto.Encrypt(string.Empty));
            // A short key is padded to the smallest legal size, 128 bits for AES.
            Assert.Equal(16, crypto.GetLegalKey("abc").Length);

            // Hash returns the digest as lowercase hexadecimal text.
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", SymmCrypto.Hash("abc"));
        }

        [Fact]
        public void RetryDoRetriesUntilItSucceedsAndGivesUpWhenTheTimeRunsOut()
        {
            var calls = 0;
            // The first two calls throw and the third returns 3, well within the five-second
            // limit, so Do returns that value.
            Assert.Equal(3, Retry.Do(() => ++calls < 3 ? throw new InvalidOperationException() : calls, TimeSpan.FromSeconds(5), 1));

            calls = 0;
            // Every call throws, so after 50 ms Do gives up and rethrows the exception. More than
            // one call shows it retried before stopping.
            Assert.Throws<InvalidOperationException>(() => Retry.Do(() => { calls++; throw new InvalidOperationException(); }, TimeSpan.FromMilliseconds(50), 5));
            Assert.True(calls > 1);
        }

        [Fact]
        public void EscapeCurlyBracesDoublesEachBrace()
        {
            Assert.Equal("a{{1}}b", HelperMethods.EscapeCurlyBraces("a{1}b"));
            Assert.Null(HelperMethods.EscapeCurlyBraces(null));
            // Already doubled braces are doubled again, so formatting without arguments gives back
            // the input unchanged.
            Assert.Equal("x{{y}}", string.Format(HelperMethods.EscapeCurlyBraces("x{{y}}")));
        }
    }
}
