using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Threading;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime;
using IxbeLix.Runtime.Engine;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Scripting;
using Xunit;

namespace IxbeLix.Tests
{
	public class ScriptLanguageTests
	{
		[Fact]
		public void UdfIsCompiledByItsLibraryExecutorAndGivesItsResult()
		{
			// With price 200 the script takes the branch and gives 200 × 0.9 = 180. With price 50
			// it returns the price unchanged.
			var udf = CompileUdf("if (price > 100)\n\treturn price * 0.9;\nreturn price;");

			Assert.Equal(180m, (decimal)Call(udf, 200m));
			Assert.Equal(50m, (decimal)Call(udf, 50m));
		}

		/// <summary>
		/// Each expected value pins one binding rule. 2 - 3 * 4 % 5 is 2 - (12 % 5) = 0. 1 &lt;&lt;
		/// 2 + 1 is 1 &lt;&lt; 3 = 8, so shift binds looser than +. 1 | 2 &amp; 4 is 1 | 0 = 1. 10
		/// - 4 - 3 = 3 shows left association. a = b = 5 giving 10 shows assignment associates
		/// right.
		/// </summary>
		[Theory]
		[InlineData("return 1 + 2 * 3;", 7L)]
		[InlineData("return (1 + 2) * 3;", 9L)]
		[InlineData("return 10 - 4 - 3;", 3L)]
		[InlineData("return 2 - 3 * 4 % 5;", 0L)]
		[InlineData("return -2 * 3 + 1;", -5L)]
		[InlineData("return 1 << 2 + 1;", 8L)]
		[InlineData("return 1 | 2 & 4;", 1L)]
		[InlineData("return 1 + 2 == 3;", true)]
		[InlineData("return true || false && false;", true)]
		[InlineData("return 1 == 1 ? 2 : 3 + 10;", 2L)]
		[InlineData("var a = 1, b = 2; a = b = 5; return a + b;", 10L)]
		public void OperatorsBindByPrecedenceAndAssociativity(string script, object expected)
		{
			Assert.Equal(expected, Run(script));
		}

		/// <summary>
		/// Worked results: the while loop skips i = 2, so 1 + 3 + 4 + 5 = 13. The for loop adds 0,
		/// skips 1, adds 2 and 3, then breaks at 4, giving 5. In the do loop, continue goes to the
		/// while test, so it stops at 3. In the switch, case 2 falls through into case 3, giving
		/// "bc".
		/// </summary>
		[Theory]
		[InlineData("if (price > 100) return 1; else if (price > 10) return 2; else return 3;", 2L)]
		[InlineData("var s = 0; var i = 0; while (i < 5) { i++; if (i == 2) continue; s += i; } return s;", 13L)]
		[InlineData("var s = 0, n = 0; for (var i = 0; i < 10 && n < 20; i++) { n++; if (i == 1) continue; if (i == 4) break; s += i; } return s;", 5L)]
		[InlineData("var i = 0; do { i++; if (i > 10) break; continue; } while (i < 3); return i;", 3L)]
		[InlineData("var s = 0; for (var v = [1, 2, 3]) s += v; return s;", 6L)]
		[InlineData("var r = ''; switch (2) { case 1: r += 'a'; case 2: r += 'b'; case 3: r += 'c'; break; default: r += 'd'; } return r;", "bc")]
		[InlineData("var r = 0; switch ('x') { case 'a': r = 1; break; default: r = 9; } return r;", 9L)]
		[InlineData("var r = 0; try { r = 1; throw 'e'; r = 5; } catch (e) { r = r + 10; } finally { r = r + 100; } return r;", 111L)]
		[InlineData("var r = 0; try { r = 1; } finally { r = r + 100; } return r;", 101L)]
		[InlineData("try { throw 'boom'; } catch (e) { return e.Value; }", "boom")]
		public void ControlFlowStatementsTakeTheirBranches(string script, object expected)
		{
			Assert.Equal(expected, Run(script));
		}

		/// <summary>
		/// Integer literals come back as long and decimal literals as decimal. Worked values: ~5 +
		/// ~0 = -6 + -1 = -7. at/put give -1, 7, -1 and 7, so -10 + 7 - 100 + 7000 = 6897. Each
		/// a[i++] and f() is evaluated once, so i = 2, a = 11 + 21, o.a = 3, n = 2, giving 23232.
		/// </summary>
		[Theory]
		[InlineData("var o = null; return (o != null && o.a) == false && (o == null || o.a);", true)]
		[InlineData("return ~5 + ~0;", -7L)]
		[InlineData("var o = {a: 1}, a = [5]; var r = o.a++; ++o.a; a[0]--; return r * 100 + o.a * 10 + a[0];", 134L)]
		[InlineData("var o = {a: 1}; return o instanceof typeof {b: 2};", true)]
		[InlineData("var l = [1]; l.AddRange(2, 3); l.InsertRange(1, 9); return l[1] * 100 + l[3];", 903L)]
		[InlineData("var r = 0; for (var v = [1, 3, 2].OrderBy(function(x) { return x; }, function(a, b) { return b - a; })) r = r * 10 + v; for (var w = [1, 2].Union([3, 4], function(x) { return x % 2; })) r = r * 10 + w; return r;", 32112L)]
		[InlineData("var o = {a: 1, b: 2}; return o.HasMember('a') && o.RemoveMember('b') && !o.HasMember('b');", true)]
		[InlineData("return {'it\\'s': 3}['it\\'s'];", 3L)]
		[InlineData("function at(l) { try { return l[0]; } catch (e) { return -1; } } function put(l) { try { l[0] = 7; return l[0]; } catch (e) { return -1; } } return at(null) * 10 + at([7]) + put(null) * 100 + put([0]) * 1000;", 6897L)]
		[InlineData("function get(o, k) { try { return o[k]; } catch (e) { return -1; } } var o = {a: 5}; return get(o, 1) * 10 + get(o, 'a');", -5L)]
		[InlineData("function f(a) { if (a) return; return 1; } return f(true) == null && f(false) == 1;", true)]
		[InlineData("var s = 0; for (var i = 0; i < 4; i++) { switch (i) { case 1: continue; } s += i; } return s;", 5L)]
		[InlineData("try { throw 'x'; } catch (e) { return e.FromScript; }", true)]
		[InlineData("var l = [2, 1.6].OrderBy(function(v) { return v; }, function(a, b) { return a - b; }), s = 0; for (var v = [1, 2].Union([2, 3], function(v) { return v * 10000000000; })) s += v; return l[0] == 1.6 && s == 6;", true)]
		[InlineData("var a = [10, 20, 30], o = {a: 5}, i = 0, n = 0; function f() { n++; return o; } a[i++]++; ++a[i++]; f().a--; --f().a; return i * 10000 + (a[0] + a[1]) * 100 + o.a * 10 + n;", 23232L)]
		[InlineData("var o = {op_Not: function() { return 'not'; }}; return ~o;", "not")]
		public void LanguageConstructsGiveTheirResult(string script, object expected)
		{
			Assert.Equal(expected, Run(script));
		}

		[Fact]
		public void DecimalLiteralReadsTheSameUnderACommaDecimalCulture()
		{
			// The culture is per thread, so it is restored in finally. Otherwise later tests on
			// this thread would parse under de-DE.
			var culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				Assert.Equal(3m, Run("return 1.5 * 2;"));
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		/// <summary>
		/// The cases cover ! and ~ on a decimal, ! on text and ! on a date literal.
		/// </summary>
		[Theory]
		[InlineData("var x = 7.5; return !x;")]
		[InlineData("var x = 7.5; return ~x;")]
		[InlineData("return !'abc';")]
		[InlineData("return !#2024-01-31#;")]
		public void NotOnNumberTextOrDateIsNotSupported(string script)
		{
			var ex = Assert.Throws<EngineException>(() => Run(script));

			Assert.Contains("is not supported in this context", ex.Message);
		}

		[Fact]
		public void ScriptFunctionCanCallItself()
		{
			// fib(10) = 55 only if the function name resolves inside its own body.
			Assert.Equal(55L, Run("function fib(n) { return n < 2 ? n : fib(n - 1) + fib(n - 2); } return fib(10);"));
		}

		[Theory]
		[InlineData("var x = 1;\nreturn x +* 2;", 2, 11)]
		[InlineData("return 1;\n  @", 2, 3)]
		[InlineData("if (price > 1) {\n  return 1;\n", 3, 1)]
		public void SyntaxErrorIsReportedWithItsLineAndColumn(string script, int line, int column)
		{
			var ex = Assert.Throws<EngineException>(() => CompileUdf(script));

			Assert.Contains("'Lib.F'", ex.Message);
			Assert.Contains("line number '" + line + "', col number '" + column + "'", ex.Message);
			// The parser error sits two levels below the EngineException that compiling throws.
			var parseError = Assert.IsType<ScriptParserException>(ex.InnerException.InnerException);
			Assert.Equal(line, parseError.SourceLine);
			Assert.Equal(column, parseError.SourceColumn);
		}

		[Theory]
		[InlineData("switch (1) { case 1: continue; } return 1;", "price", "Invalid use of break continue statement")]
		[InlineData("return 1;", "var", "'var'")]
		public void CompileErrorNamesItsCause(string script, string parameterName, string expected)
		{
			var ex = Assert.Throws<EngineException>(() => CompileUdf(script, parameterName));

			Assert.Contains(expected, ex.GetBaseException().Message);
		}

		private static object Run(string script)
		{
			// Every script runs with price 21, which the else-if case needs in order to reach its
			// middle branch.
			return Call(CompileUdf(script), 21m);
		}

		/// <summary>
		/// Compiles the script as function F(price) of library Lib, built as UdfDefLoader builds the
		/// infos of a UdfLibraryDef, through the executor the engine uses for UDF libraries.
		/// </summary>
		private static Func<Dictionary<string, object>, RuntimeScriptInformation, object> CompileUdf(string script, string parameterName = "price")
		{
			var provider = InMemoryRuleAppInfoProvider.CreateNew(OrderApp.Create());
			var library = provider.NewInfo<UdfLibraryInfo>();
			library.Name = "Lib";
			var udf = library.Udfs.AddNew<UdfInfo>();
			udf.Name = "F";
			udf.Library = library;
			udf.Script = script;
			udf.HasReturnValue = true;
			var price = udf.Parameters.AddNew<FunctionParameterInfo>();
			price.ParameterName = parameterName;
			price.ParameterDirection = ParameterDirection.Input;

			var executor = new UdfExecutor(library, new UdfBinderSet(), RuleEngineArguments.Empty);

			// Execute needs a running engine (context element, dependency scope), so the test takes
			// the compiled function from the executor and calls it as the executor's invoker does.
			var compiled = ((IDictionary)typeof(UdfExecutor).GetField("_udfs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(executor))["F"];
			// The field name "Delegate" and the private field "_udfs" are read by reflection.
			// Renaming either breaks every test here.
			return (Func<Dictionary<string, object>, RuntimeScriptInformation, object>)compiled.GetType().GetField("Delegate").GetValue(compiled);
		}

		private static object Call(Func<Dictionary<string, object>, RuntimeScriptInformation, object> udf, decimal price)
		{
			return udf(new Dictionary<string, object> { { "price", price } }, new RuntimeScriptInformation(null));
		}
	}
}
