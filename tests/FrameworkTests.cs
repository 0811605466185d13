using System;
using System.IO;
using System.Net.Mail;
using System.Web;
using System.Web.Hosting;
using EVDELIN.Framework;
using EVDELIN.Framework.Caching;
using EVDELIN.Framework.Exceptions;
using EVDELIN.Framework.Logging;
using EVDELIN.Framework.Utilities;
using NHibernate;
using Spring.Data;
using Spring.Data.NHibernate;
using Spring.Data.NHibernate.Support;
using Spring.Threading;
using Xunit;

namespace Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void WebOnlyCacheWorksInsideARequestAndIsInertOutside()
        {
            CacheInRequest host = HostedApplication.Create<CacheInRequest>();
            Assert.Equal("one 2 - 0 - two 0", host.Run());

            WebOnlyCache outside = new WebOnlyCache();
            outside.Insert("a", "one");
            Assert.Null(outside.Get("a"));
            Assert.Equal(0, outside.Count);
        }

        public class CacheInRequest : MarshalByRefObject
        {
            public string Run()
            {
                HttpContext.Current = new HttpContext(new SimpleWorkerRequest("Default.aspx", "", TextWriter.Null));
                WebOnlyCache cache = new WebOnlyCache();
                cache.Insert("a", "one");
                cache.Insert("b", "two", TimeSpan.FromMinutes(1));
                string seen = cache.Get("a") + " " + cache.Count;
                cache.Enabled = false;
                seen += " " + (cache.Get("a") ?? "-") + " " + cache.Count;
                cache.Enabled = true;
                cache.Remove("a");
                seen += " " + (cache.Get("a") ?? "-") + " " + cache.Get("b");
                cache.Clear();
                return seen + " " + cache.Count;
            }
        }

        private class Customer
        {
            public string Name { get; set; }
        }

        [Fact]
        public void ExceptionTranslatorTranslatesKnownErrors()
        {
            Exception stale = ExceptionTranslator.Translate(new StaleObjectStateException("Customer", 7));
            Assert.Equal("The Customer was updated by another user. (ID: 7)", stale.Message);
            Assert.IsType<StaleObjectStateException>(stale.InnerException);
            Assert.Equal("The Customer was updated by another user. (ID: 7)",
                ExceptionTranslator.Translate(new HibernateOptimisticLockingFailureException(typeof(Customer), 7, null)).Message);
            Assert.Equal("The Customer was not found.  It may have been deleted by another user. (ID: 7)",
                ExceptionTranslator.Translate(new ObjectNotFoundException(7, typeof(Customer))).Message);

            Assert.Equal("Item already exists.", ExceptionTranslator.Translate(new ADOException("insert", new Exception("Violation of UNIQUE KEY constraint 'UQ'"))).Message);
            Assert.Equal("Item to delete has dependent objects.  Delete those first.",
                ExceptionTranslator.Translate(new ADOException("delete", new Exception("The DELETE statement conflicted with the REFERENCE constraint"))).Message);
            Assert.Equal("One or more values entered exceeds the allowed length",
                ExceptionTranslator.Translate(new UncategorizedAdoException("String or binary data would be truncated", null)).Message);
            Assert.Equal("Item to delete has dependent objects.  Delete those first.",
                ExceptionTranslator.Translate(new UncategorizedAdoException("SAME TABLE REFERENCE", null)).Message);

            // SAME TABLE REFERENCE is known only to the ADO.NET branch; unknown errors pass unchanged.
            Exception sameTable = new ADOException("delete", new Exception("SAME TABLE REFERENCE"));
            Assert.Same(sameTable, ExceptionTranslator.Translate(sameTable));
            Exception other = new InvalidOperationException("other");
            Assert.Same(other, ExceptionTranslator.Translate(other));
        }

        [Fact]
        public void GetSourceNamesTheCallingMethod()
        {
            Assert.Equal("Tests.FrameworkTests.GetSourceNamesTheCallingMethod", Log.GetSource());
        }

        [Fact]
        public void UnitOfWorkOpensAndClosesASession()
        {
            ISession session;
            using (new UnitOfWork())
            {
                session = (ISession)LogicalThreadContext.GetData(SessionScope.SessionSlotName);
                Assert.True(session.IsOpen);
            }
            Assert.False(session.IsOpen);
            Assert.Null(LogicalThreadContext.GetData(SessionScope.SessionSlotName));
        }

        [Theory]
        [InlineData(1, "1st")]
        [InlineData(2, "2nd")]
        [InlineData(3, "3rd")]
        [InlineData(4, "4th")]
        [InlineData(11, "11th")]
        [InlineData(12, "12th")]
        [InlineData(13, "13th")]
        [InlineData(21, "21st")]
        [InlineData(22, "22nd")]
        [InlineData(23, "23rd")]
        [InlineData(111, "111th")]
        public void ToOrdinalStringAddsTheSuffix(int input, string expected)
        {
            Assert.Equal(expected, input.ToOrdinalString());
        }

        [Fact]
        public void ToTitleCaseCapitalizesEachWord()
        {
            Assert.Equal("Hello Big World", "hELLO BIG world".ToTitleCase());
        }

        public class Order
        {
            public Address Address { get; set; }
            public int Quantity { get; set; }
        }

        public class Address
        {
            public string City { get; set; }
        }

        [Fact]
        public void ReflectionUtilityGetsAndSetsByDottedPath()
        {
            Order order = new Order();
            Assert.Null(ReflectionUtility.GetPropertyValue(order, "Address.City"));

            order.Address = new Address();
            Assert.True(ReflectionUtility.SetPropertyValue(order, "Address.City", "Leeds"));
            Assert.Equal("Leeds", ReflectionUtility.GetPropertyValue(order, "Address.City"));
            Assert.True(ReflectionUtility.SetPropertyValue(order, "Quantity", "5"));
            Assert.Equal(5, order.Quantity);
            Assert.False(ReflectionUtility.SetPropertyValue(order, "Quantity", 5));

            Assert.Throws<Exception>(() => ReflectionUtility.SetPropertyValue(order, "Quantity", "five"));
            Assert.Throws<Exception>(() => ReflectionUtility.GetPropertyValue(order, "Address.Town"));
            // A missing first segment is not looked up again on the root object.
            Assert.Throws<Exception>(() => ReflectionUtility.SetPropertyValue(order, "Customer.Quantity", 7));
            Assert.Equal(5, order.Quantity);
        }

        [Fact]
        public void SerializationRoundTripsXml()
        {
            string xml = Serialization.SerializeToXML(new Address { City = "Leeds" }, typeof(Address));
            Assert.Equal("Leeds", ((Address)Serialization.DeserializeFromXML(xml, typeof(Address))).City);

            Exception error = Assert.Throws<Exception>(() => Serialization.DeserializeFromXML("<Address><City>", typeof(Address)));
            Assert.StartsWith("DeserializeFromXML Exception: ", error.Message);
        }

        [Fact]
        public void MailSendsThroughTheContextsSmtpClient()
        {
            string pickup = Directory.CreateDirectory("/tmp/evdelin-tests/mail").FullName;
            string subject = "Mail " + Guid.NewGuid();
            Mail.Send(new MailMessage("reports@example.org", "user@example.org", subject, "Body"));
            Assert.Single(Directory.GetFiles(pickup, "*.eml"), file => File.ReadAllText(file).Contains(subject));
        }

        [Fact]
        public void NullDependencyExceptionNamesPropertyAndType()
        {
            Assert.Equal("Property 'Address' is null in Tests.FrameworkTests+Order.  Is there a Dependency Injection property that needs to be set in the Configuration?",
                new NullDependencyException(new Order(), "Address").Message);
        }
    }
}
