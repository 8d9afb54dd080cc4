using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Configuration;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using IxbeLix.Repository;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime;
using Xunit;

namespace IxbeLix.Tests
{
	/// <summary>
	/// Rules that call a REST service (an HttpListener) or send mail (a minimal SMTP listener), both started by
	/// the tests on free ports of localhost.
	/// </summary>
	[Collection(SharedLicenseValidatorCollection.Name)]
	public class RestAndMailTests
	{
		public RestAndMailTests()
		{
			ServerLicence.MarkValidated();
		}

		private static int FreePort()
		{
			// Port 0 lets the OS choose a free port. The listener is stopped at once so that port
			// can be bound by the caller.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>
		/// Starts an HttpListener at the returned root; each request is answered with the text the handler
		/// returns, after the handler has set the status it wants.
		/// </summary>
		private static HttpListener Serve(Func<HttpListenerRequest, HttpListenerResponse, string> handler, out string root)
		{
			// HttpListener prefixes must end with "/".
			root = "http://localhost:" + FreePort() + "/";
			var http = new HttpListener();
			http.Prefixes.Add(root);
			http.Start();
			// A background thread does not keep the test process alive after the run.
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						// GetContext blocks until a request arrives. Disposing the listener makes
						// it throw, which ends the loop.
						HttpListenerContext context = http.GetContext();
						try
						{
							// The handler runs before the body is written, because the status code
							// cannot change once writing has begun.
							byte[] body = Encoding.UTF8.GetBytes(handler(context.Request, context.Response));
							context.Response.OutputStream.Write(body, 0, body.Length);
							context.Response.Close();
						}
						catch (HttpListenerException) { }
						catch (IOException) { }
					}
				}
				catch (HttpListenerException) { }
				catch (ObjectDisposedException) { }
			}) { IsBackground = true }.Start();
			return http;
		}

		private static RestOperationDef Operation(string name, RestOperationVerb verb, string uri, params string[] inputs)
		{
			// Timeout is in seconds, and the runtime reports it in milliseconds: 1 appears as
			// '1000'.
			var operation = new RestOperationDef(name) { RestService = "Shop", Verb = verb, UriPrototype = uri, WaitForResponse = true, Timeout = 10 };
			foreach (string input in inputs)
				operation.Inputs.Add(new RestOperationInputParameterDef(input, DataType.String));
			return operation;
		}

		private static ExecuteRestServiceActionDef Call(string operation, params string[] inputs)
		{
			var action = new ExecuteRestServiceActionDef("Call" + operation) { Operation = operation, AssignReturnValueToName = "Result" };
			foreach (string input in inputs)
				action.InputValues.Add(new ExecuteRestServiceActionParameterValueDef(input, "Code"));
			return action;
		}

		/// <summary>
		/// Runs the given rules on an entity Item whose Code is the given code, with the operations of the
		/// REST service Shop at root, and returns the field Result.
		/// </summary>
		private static string Run(string root, string code, RestOperationDef[] operations, params RuleActionDef[] rules)
		{
			var ruleApp = new RuleApplicationDef("Shop");
			ruleApp.EndPoints.Add(new RestServiceDef("Shop") { RootUrl = root });
			foreach (RestOperationDef operation in operations)
				ruleApp.DataElements.Add(operation);
			var item = new EntityDef("Item");
			item.Fields.Add(new FieldDef("Code", DataType.String));
			item.Fields.Add(new FieldDef("Result", DataType.String));
			var ruleSet = new RuleSetDef("Load");
			foreach (RuleActionDef rule in rules)
				ruleSet.Rules.Add(rule);
			item.RuleElements.Add(ruleSet);
			ruleApp.Entities.Add(item);
			using (var session = new RuleSession(ruleApp))
			{
				Entity entity = session.CreateEntity("Item");
				entity.Fields["Code"].SetValue(code);
				session.ApplyRules();
				return entity.Fields["Result"].Value.ToString();
			}
		}

		[Fact]
		public void EachRestOperationWaitsItsOwnTimeout()
		{
			string root;
			// Every reply takes 2000 ms. Patient waits up to 10 s and gets it, while Hasty at 1 s
			// must time out on its own setting.
			using (Serve((request, response) => { Thread.Sleep(2000); return "late"; }, out root))
			{
				RestOperationDef patient = Operation("Patient", RestOperationVerb.Get, "slow"), hasty = Operation("Hasty", RestOperationVerb.Get, "slow");
				hasty.Timeout = 1;
				Exception e = Record.Exception(() => Run(root, "", new[] { patient, hasty }, Call("Patient"), Call("Hasty")));
				Assert.Contains("CallHasty: Web service timeout exception (web service name '" + root + "', timeout '1000'", e?.Message);
			}
		}

		[Fact]
		public void ARetryAcceptedInRangeWinsOverTheFailedFirstAttempt()
		{
			string root;
			int attempts = 0;
			// The first attempt gets 500 and the retry gets 201, which falls inside 200-299, so
			// the result is "made 2" rather than a halt.
			using (Serve((request, response) => { response.StatusCode = Interlocked.Increment(ref attempts) == 1 ? 500 : 201; return "made " + attempts; }, out root))
			{
				RestOperationDef create = Operation("Create", RestOperationVerb.Post, "items");
				create.NumberOfRetries = 1;
				create.HaltRuleExecutionBasedOnResponseCode = true;
				create.HttpStatusCodesIndicatingSuccess = "200-299";
				Assert.Equal("made 2", Run(root, "", new[] { create }, Call("Create")));
			}
		}

		[Fact]
		public void CallOfAnUnknownRestOperationIsReportedAsAnAuthoringError()
		{
			Exception e = Record.Exception(() => Run("http://localhost/", "", new RestOperationDef[0], Call("Missing")));
			// The exact compile-error text, including rule path and aspect, is part of what the
			// test pins.
			Assert.Equal("Rule application \"Shop\" has 1 compile error: Expression 'Missing' didn't resolve to a Rest Operation. On Load.CallMissing Aspect: Resource",
				Assert.IsType<CompileException>(e).Message);
		}

		[Fact]
		public void RestOperationCalledAsAFunctionGivesTheAnswerText()
		{
			string root;
			using (Serve((request, response) => "item " + request.RawUrl, out root))
			{
				RestOperationDef getItem = Operation("GetItem", RestOperationVerb.Get, "items/$Code$", "Code");
				// The operation is called as a function in a formula, and $Code$ is filled from
				// the argument: A1 gives "/items/A1".
				Assert.Equal("item /items/A1", Run(root, "A1", new[] { getItem }, new SetValueActionDef("Result", "GetItem(Code)") { Name = "Get" }));
			}
		}

		[Fact]
		public void PathTokenIsEscapedAsAPathSegment()
		{
			string root;
			using (Serve((request, response) => request.RawUrl, out root))
			{
				RestOperationDef getItem = Operation("GetItem", RestOperationVerb.Get, "items/$Code$", "Code");
				// The space becomes %20 and the slash becomes %2F, so "x y/z" stays a single path
				// segment.
				Assert.Equal("/items/x%20y%2Fz", Run(root, "x y/z", new[] { getItem }, Call("GetItem", "Code")));
			}
		}

		[Fact]
		public void CachedOperationsOnOneUriKeepTheirOwnReplies()
		{
			string root;
			using (Serve((request, response) => request.HttpMethod, out root))
			{
				RestOperationDef read = Operation("Read", RestOperationVerb.Get, "items"), create = Operation("Create", RestOperationVerb.Post, "items");
				// Both operations are cached on the same URI. The POST must get its own reply, not
				// the cached reply of the GET.
				read.CacheDuration = create.CacheDuration = 60;
				Assert.Equal("POST", Run(root, "", new[] { read, create }, Call("Read"), Call("Create")));
			}
		}

		[Fact]
		public void GetWithAContentTypeHeaderIsSent()
		{
			string root;
			using (Serve((request, response) => "sent " + request.HttpMethod, out root))
			{
				RestOperationDef getItem = Operation("GetItem", RestOperationVerb.Get, "items");
				// A Content-Type header on a GET must not stop the request from being sent.
				getItem.Headers.Add(new RestOperationHeaderDef { Name = "Content-Type", Value = "application/json" });
				Assert.Equal("sent GET", Run(root, "", new[] { getItem }, Call("GetItem")));
			}
		}

		[Fact]
		public void FormBodyValueKeepsItsAmpersand()
		{
			string root;
			using (Serve((request, response) => new StreamReader(request.InputStream).ReadToEnd(), out root))
			{
				RestOperationDef save = Operation("Save", RestOperationVerb.Post, "items", "Code");
				save.BodyFormat = RestOperationBodyFormat.FormEncoded;
				save.BodyPrototype = "name=$Code$&kind=plain";
				// The & inside the value is encoded as %26, so it does not split the field. The &
				// written in the prototype stays as a separator.
				Assert.Equal("name=A%26B&kind=plain", Run(root, "A&B", new[] { save }, Call("Save", "Code")));
			}
		}

		[Fact]
		public void MailToAnAddressWithATrailingSemicolonIsSent()
		{
			// This minimal SMTP server handles one connection and only records the RCPT TO
			// arguments.
			var smtp = new TcpListener(IPAddress.Loopback, 0);
			smtp.Start();
			var recipients = new List<string>();
			var server = new Thread(() =>
			{
				try
				{
					using (TcpClient client = smtp.AcceptTcpClient())
					using (var reader = new StreamReader(client.GetStream()))
					using (var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
					{
						writer.WriteLine("220 localhost");
						string line;
						// The loop ends on QUIT or when the client closes the connection.
						while ((line = reader.ReadLine()) != null && !line.StartsWith("QUIT"))
						{
							if (line.StartsWith("RCPT TO:"))
								recipients.Add(line.Substring(8));
							if (line.StartsWith("DATA"))
							{
								writer.WriteLine("354 go on");
								// The message body is skipped up to the lone "." line that ends
								// DATA.
								while ((line = reader.ReadLine()) != null && line != ".") { }
							}
							// Every command, including the end of DATA, is answered with 250 so
							// the client carries on.
							writer.WriteLine("250 ok");
						}
						writer.WriteLine("221 bye");
					}
				}
				catch (Exception) { }
			}) { IsBackground = true };
			server.Start();
			// SmtpClient takes its port from the mail settings, which Mono lets a caller change in memory.
			var network = ((SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp")).Network;
			// The mail settings are shared by the whole process, so the old port is kept and
			// restored in finally.
			int port = network.Port;
			network.Port = ((IPEndPoint)smtp.LocalEndpoint).Port;
			try
			{
				var ruleApp = new RuleApplicationDef("Mail");
				ruleApp.EndPoints.Add(new SendMailServerDef("Mail", "localhost"));
				var item = new EntityDef("Item");
				item.Fields.Add(new FieldDef("Code", DataType.String));
				var send = new SendMailActionDef("Notify") { SendMailServer = "Mail" };
				send.From.FormulaText = "\"shop@example.test\"";
				send.FromFriendlyName.FormulaText = "\"Shop\"";
				// The trailing semicolon must not add an empty recipient. Exactly one address is
				// expected.
				send.To.FormulaText = "\"ann@example.test;\"";
				send.Subject.FormulaText = "\"Order \" & Code";
				send.Message.FormulaText = "\"Ready\"";
				var ruleSet = new RuleSetDef("Send");
				ruleSet.Rules.Add(send);
				item.RuleElements.Add(ruleSet);
				ruleApp.Entities.Add(item);
				using (var session = new RuleSession(ruleApp))
				{
					session.CreateEntity("Item").Fields["Code"].SetValue("A1");
					session.ApplyRules();
				}
				// Waiting for the server thread to finish the exchange ensures recipients is
				// complete before it is read.
				Assert.True(server.Join(5000));
				Assert.Equal(new[] { "<ann@example.test>" }, recipients);
			}
			finally
			{
				network.Port = port;
				smtp.Stop();
			}
		}
	}
}
