using System;
using LANVERIX.Models;
using LANVERIX.ServerMessages;
using Xunit;

namespace BackEnd.Tests
{
    public class ServerMessageTests
    {
        readonly ServerMessageFactory factory = new ServerMessageFactory();

        [Fact]
        public void GetGroupsRequestAndReplyRoundTrip()
        {
            var sessionId = Guid.NewGuid();
            var msg = factory.CreateMessage($"get_groups:msg_version=1;sessionid={sessionId};", "10.0.0.5:4000");
            var request = Assert.IsType<GetGroupsServerMessage>(msg);
            Assert.Equal(sessionId, request.SessionId);
            Assert.Equal("10.0.0.5:4000", request.Addr);

            var groups = new[] {
                new Group { Id = Guid.NewGuid(), Name = "Design Studio", Description = "first" },
                new Group { Id = Guid.NewGuid(), Name = "Lab", Description = "second" }
            };
            var reply = Assert.IsType<GetGroupsServerMessageReply>(factory.CreateReply(request.FormatReply(groups)));
            Assert.Equal(2, reply.Groups.Count);
            Assert.Equal("Design Studio", reply.Groups[0].Name);
            Assert.Equal(groups[1].Id, reply.Groups[1].Id);
            Assert.Equal("second", reply.Groups[1].Description);
        }

        [Theory]
        [InlineData("no_such_message:msg_version=1;")]
        [InlineData("request_session:riid=AAAA;")]
        [InlineData("request_session")]
        [InlineData("")]
        public void UnknownOrMalformedMessagesGiveNull(string text)
        {
            Assert.Null(factory.CreateMessage(text, "addr"));
        }
    }
}
