/*
 * Calls APIModel directly, without views, to show how it sorts the server's answers between its
 * success and error callbacks. Call wraps one request: either callback records its value and sets
 * a flag, and UnityEngine.Player.RunUntil drives the player until the flag is set or 10f runs out.
 * Tests then assert on the response, the error or both.
 */
using System;
using WOK.Models;
using Xunit;
using static WOK.Models.APIModel;

namespace WOK.Tests
{
    /// <summary>The rules every job rests on: how APIModel tells the server's answers apart.</summary>
    public class ApiTests
    {
        /// <summary>
        /// Returns the pair with whichever side fired and the other left null. If neither callback
        /// fires in time, the RunUntil assertion fails.
        /// </summary>
        private static (T Response, string Error) Call<T>(Action<Action<T>, Action<string>> call) where T : class
        {
            T response = null;
            string error = null;
            bool done = false;
            call(r => { response = r; done = true; }, e => { error = e; done = true; });
            Assert.True(UnityEngine.Player.RunUntil(() => done, 10f));
            return (response, error);
        }

        [Fact]
        public void JsonPostFailsOnBodyStatusZeroOr401WithTheServersMessage()
        {
            using var world = new World();
            var api = world.Get<APIModel>();
            string email = World.Account();

            // A refused login yields no response, and the error is the server's message word for
            // word.
            var wrong = Call<LoginUserResponse>((ok, err) => api.LoginUser(new LoginUserRequest { Email = email, Password = "Wrong#123" }, ok, err));
            Assert.Null(wrong.Response);
            Assert.Equal("The password you entered is incorrect.", wrong.Error);

            // This World has not logged in, so ChangePassword is refused with the session message.
            var anonymous = Call<ChangePasswordResponse>((ok, err) => api.ChangePassword(new ChangePasswordRequest(), ok, err));
            Assert.Null(anonymous.Response);
            Assert.Equal("Your session has expired or is not valid. Please log in again.", anonymous.Error);

            var right = Call<LoginUserResponse>((ok, err) => api.LoginUser(new LoginUserRequest { Email = email, Password = World.Password }, ok, err));
            Assert.Equal(email, right.Response.ResponseData.User.Email);
            // A successful login puts the user's token in api.AccessToken, and the response
            // carries the same value.
            Assert.Equal(api.AccessToken, right.Response.ResponseData.User.AccessToken);
        }

        [Fact]
        public void MultipartPostFailsOnBodyStatusZero()
        {
            using var world = new World();
            var api = world.Get<APIModel>();
            string email = World.Account();
            // Logs in first, so the ping request goes out as a user who has bought no pings.
            Call<LoginUserResponse>((ok, err) => api.LoginUser(new LoginUserRequest { Email = email, Password = World.Password }, ok, err));

            // The multipart request is refused, and the server's message arrives as the error with
            // no response.
            var send = Call<SendPingResponse>((ok, err) => api.SendPing(new SendPingRequest { Email = "friend@example.com", Message = "Hello there", FullImage = new byte[] { 1 }, ThumbnailImage = new byte[] { 1 } }, ok, err));
            Assert.Null(send.Response);
            Assert.Equal("You don't have any Pings to send. Please buy Pings first.", send.Error);
        }

        [Fact]
        public void GetDeliversTheBodyAndHttpOrTransportErrorsReachOnError()
        {
            using var world = new World();
            var api = world.Get<APIModel>();

            // A settings read needs no login and reports Status 1.
            var settings = Call<GetSettingsResponse>((ok, err) => api.GetSettings(ok, err));
            Assert.Equal(1, settings.Response.Status);

            // Profile needs a login, so without one it ends in the error callback.
            var profile = Call<GetProfileResponse>((ok, err) => api.GetProfile(ok, err));
            Assert.Null(profile.Response);
            Assert.NotNull(profile.Error);

            // Points the API at a local address the test expects to answer nothing, so the request
            // fails before any HTTP answer and still reaches onError.
            Constant.ProductionURL = "http://127.0.0.1:1/";
            var down = Call<GetSettingsResponse>((ok, err) => api.GetSettings(ok, err));
            Assert.Null(down.Response);
            Assert.NotNull(down.Error);
        }
    }
}
