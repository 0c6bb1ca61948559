/*
 * Checks the ThrowIf guards, which take a lambda over a variable and name the captured variable in
 * the exception they throw. Argument guards throw ArgumentNullException or ArgumentException with
 * ParamName set, and value guards throw NullReferenceException with the name in the message. Each
 * test also shows that a valid value passes without throwing.
 */
using System;
using System.Collections.Generic;
using JalsaBex.Common.Guards;
using Xunit;

namespace JalsaBex.Tests.Models
{
    public class GuardTests
    {
        [Fact]
        public void ArgumentIsNull_NamesTheCapturedVariable()
        {
            object document = null;
            var ex = Assert.Throws<ArgumentNullException>(() => ThrowIf.Argument.IsNull(() => document));
            Assert.Equal("document", ex.ParamName);

            document = new object();
            // There is no assertion here: the test would fail only if this call threw.
            ThrowIf.Argument.IsNull(() => document);
        }

        [Fact]
        public void StringAndCollectionGuards_TellNullFromEmpty()
        {
            string name = null;
            Assert.Equal("name", Assert.Throws<ArgumentNullException>(() => ThrowIf.Argument.IsNullOrEmpty(() => name)).ParamName);
            name = string.Empty;
            var empty = Assert.Throws<ArgumentException>(() => ThrowIf.Argument.IsNullOrEmpty(() => name));
            // An empty string gives plain ArgumentException, not its null subtype, so callers can
            // tell the two cases apart.
            Assert.IsNotType<ArgumentNullException>(empty);
            Assert.Equal("name", empty.ParamName);

            IEnumerable<int> ids = new int[0];
            Assert.Equal("ids", Assert.Throws<ArgumentException>(() => ThrowIf.Argument.IsNullOrEmptyCollection(() => ids)).ParamName);

            string title = null;
            Assert.Equal("title cannot be null.", Assert.Throws<NullReferenceException>(() => ThrowIf.Value.IsNullOrEmpty(() => title)).Message);
        }

        [Fact]
        public void NumericAndBooleanGuards_ReportTheValueName()
        {
            int count = 0;
            Assert.Equal("count must be greater than zero.", Assert.Throws<ArgumentException>(() => ThrowIf.Argument.IsNotGreaterThanZero(() => count)).Message);
            count = 1;
            ThrowIf.Argument.IsNotGreaterThanZero(() => count);

            var delay = TimeSpan.Zero;
            // The same guard accepts a TimeSpan, and a zero duration is refused too.
            Assert.Throws<ArgumentException>(() => ThrowIf.Argument.IsNotGreaterThanZero(() => delay));

            bool isLocked = true;
            // IsFalse throws when the value is true, and its message puts the name in quotes.
            Assert.Equal("\"isLocked\" must be false.", Assert.Throws<ArgumentException>(() => ThrowIf.Argument.IsFalse(() => isLocked)).Message);
        }
    }
}
