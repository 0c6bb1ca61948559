/*
 * Drives the WCF client message inspector through one request and one reply without a channel.
 * Before sending, it puts the version it was built with into an HTTP header. After a reply, it
 * takes the user from a SOAP header and stores it in the call context, where the test reads it
 * back.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.ServiceModel.Channels;
using PriraTix.JalsaBex.Communication.Client;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using Xunit;

namespace JalsaBex.Tests.Models
{
    public class WcfClientTests
    {
        [Fact]
        public void MessageInspector_SendsTheAddinVersionAndKeepsTheUserOfTheReply()
        {
            var inspector = new ExternalClientMessageInspector(new Version(5, 2, 1));
            var request = Message.CreateMessage(MessageVersion.Soap11, "GetProjects");
            inspector.BeforeSendRequest(ref request, null);
            // The version is written as major.minor.build text: Version(5, 2, 1) becomes 5.2.1.
            Assert.Equal("5.2.1", ((HttpRequestMessageProperty)request.Properties[HttpRequestMessageProperty.Name]).Headers["x-jalsabex-addins-version"]);

            var reply = Message.CreateMessage(MessageVersion.Soap11, "GetProjectsResponse");
            // The header's name and namespace must match what the inspector reads. The user object
            // is serialized into the header here.
            reply.Headers.Add(MessageHeader.CreateHeader("JalsaBexUser", "PriraTix.JalsaBex", new User { Id = 7, Email = "ann@example.com" }));
            inspector.AfterReceiveReply(ref reply, null);

            // The user is stored in the logical call context under the same key as the header
            // name, so later code on this call path can read it.
            var user = (User)CallContext.GetData("JalsaBexUser");
            Assert.Equal(7, user.Id);
            Assert.Equal("ann@example.com", user.Email);
        }
    }
}
