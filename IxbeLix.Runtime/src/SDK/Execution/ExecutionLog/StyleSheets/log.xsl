<?xml version="1.0" encoding="utf-8"?>
<!--
	Renders the summary and statistics of a RuleExecutionLog (RuleExecutionLog.GetHtml) as plain HTML.
	The log's own elements are in the log namespace; ExecutionStatistics and everything below it are
	in the statistics namespace. Timings (ExecStatInfo) carry sampleCount, runningTotal and max attributes.
-->
<xsl:stylesheet version="1.0"
	xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
	xmlns:log="http://www.schemas.example/XmlSchema/Schema"
	xmlns:stats="http://schema.example/XmlSchema/Schema"
	exclude-result-prefixes="log stats">

	<xsl:output method="html" indent="yes" encoding="utf-8"/>

	<!-- Section titles, passed in by RuleExecutionLog.GetHtml. -->
	<xsl:param name="RuleSetTitle"/>
	<xsl:param name="RuleTitle"/>
	<xsl:param name="ActionTitle"/>
	<xsl:param name="CalculatedFieldsTitle"/>
	<xsl:param name="DataOperationTitle"/>
	<xsl:param name="MethodOperationTitle"/>

	<xsl:template match="/">
		<html>
			<head>
				<title>Rule Execution Log</title>
			</head>
			<body>
				<xsl:apply-templates select="log:RuleExecutionLog"/>
			</body>
		</html>
	</xsl:template>

	<xsl:template match="log:RuleExecutionLog">
		<h1>Rule Execution Log</h1>
		<table border="1">
			<xsl:for-each select="log:*[not(*)]">
				<tr>
					<th align="left"><xsl:value-of select="local-name()"/></th>
					<td><xsl:value-of select="."/></td>
				</tr>
			</xsl:for-each>
		</table>
		<xsl:apply-templates select="stats:ExecutionStatistics"/>
	</xsl:template>

	<xsl:template match="stats:ExecutionStatistics">
		<h2>Execution Statistics</h2>
		<table border="1">
			<xsl:for-each select="stats:*[not(*) and not(@sampleCount)]">
				<tr>
					<th align="left"><xsl:value-of select="local-name()"/></th>
					<td><xsl:value-of select="."/></td>
				</tr>
			</xsl:for-each>
		</table>

		<h2>Timings</h2>
		<table border="1">
			<tr>
				<th>Statistic</th>
				<th>Samples</th>
				<th>Running total</th>
				<th>Max</th>
			</tr>
			<xsl:for-each select="stats:*[@sampleCount]">
				<tr>
					<th align="left"><xsl:value-of select="local-name()"/></th>
					<xsl:call-template name="Timing"/>
				</tr>
			</xsl:for-each>
		</table>

		<xsl:apply-templates select="stats:RuleSets"/>
		<xsl:apply-templates select="stats:Rules"/>
		<xsl:apply-templates select="stats:Actions"/>
		<xsl:apply-templates select="stats:CalculationFields"/>

		<xsl:call-template name="ExternalCalls">
			<xsl:with-param name="title" select="$DataOperationTitle"/>
			<xsl:with-param name="calls" select="stats:ExternalDataCalls/stats:ExternalData"/>
		</xsl:call-template>
		<xsl:call-template name="ExternalCalls">
			<xsl:with-param name="title" select="$MethodOperationTitle"/>
			<xsl:with-param name="calls" select="stats:ExternalMethodCalls/stats:ExternalMethod"/>
		</xsl:call-template>
		<xsl:call-template name="ExternalCalls">
			<xsl:with-param name="title" select="'Web Service Operations detail:'"/>
			<xsl:with-param name="calls" select="stats:ExternalWebServiceCalls/stats:ExternalWebService"/>
		</xsl:call-template>
		<xsl:call-template name="ExternalCalls">
			<xsl:with-param name="title" select="'Workflow Operations detail:'"/>
			<xsl:with-param name="calls" select="stats:ExternalWorkflowCalls/stats:ExternalWorkflow"/>
		</xsl:call-template>
		<xsl:call-template name="ExternalCalls">
			<xsl:with-param name="title" select="'SMTP Operations detail:'"/>
			<xsl:with-param name="calls" select="stats:ExternalSmtpCalls/stats:ExternalSmtp"/>
		</xsl:call-template>
	</xsl:template>

	<xsl:template match="stats:RuleSets">
		<h3><xsl:value-of select="$RuleSetTitle"/></h3>
		<table border="1">
			<tr>
				<th>Name</th>
				<th>Parent</th>
				<th>Function compile time</th>
				<th>Samples</th>
				<th>Running total</th>
				<th>Max</th>
				<th>Rules evaluated</th>
				<th>Actions executed</th>
				<th>Calculation fields evaluated</th>
				<th>State value changes</th>
				<th>Active notifications</th>
				<th>Active validations</th>
			</tr>
			<xsl:for-each select="stats:RuleSet">
				<tr>
					<td><xsl:value-of select="@name"/></td>
					<td><xsl:value-of select="@parent"/></td>
					<td><xsl:value-of select="stats:FunctionCompileTime"/></td>
					<xsl:for-each select="stats:Timing">
						<xsl:call-template name="Timing"/>
					</xsl:for-each>
					<td><xsl:value-of select="stats:RulesEvaluated"/></td>
					<td><xsl:value-of select="stats:ActionsExecuted"/></td>
					<td><xsl:value-of select="stats:CalculationFieldsEvaluated"/></td>
					<td><xsl:value-of select="stats:StateValueChanges"/></td>
					<td><xsl:value-of select="stats:ActiveNotifications"/></td>
					<td><xsl:value-of select="stats:ActiveValidations"/></td>
				</tr>
			</xsl:for-each>
		</table>
	</xsl:template>

	<xsl:template match="stats:Rules">
		<h3><xsl:value-of select="$RuleTitle"/></h3>
		<table border="1">
			<tr>
				<th>Name</th>
				<th>Rule set</th>
				<th>Function compile time</th>
				<th>Samples</th>
				<th>Running total</th>
				<th>Max</th>
				<th>Samples with children</th>
				<th>Running total with children</th>
				<th>Max with children</th>
				<th>True evaluations</th>
			</tr>
			<xsl:for-each select="stats:Rule">
				<tr>
					<td><xsl:value-of select="@name"/></td>
					<td><xsl:value-of select="@parent"/></td>
					<td><xsl:value-of select="stats:FunctionCompileTime"/></td>
					<xsl:for-each select="stats:Timing">
						<xsl:call-template name="Timing"/>
					</xsl:for-each>
					<xsl:for-each select="stats:TimingWithChildren">
						<xsl:call-template name="Timing"/>
					</xsl:for-each>
					<td><xsl:value-of select="stats:TrueEvaluations"/></td>
				</tr>
			</xsl:for-each>
		</table>
	</xsl:template>

	<xsl:template match="stats:Actions">
		<h3><xsl:value-of select="$ActionTitle"/></h3>
		<table border="1">
			<tr>
				<th>Name</th>
				<th>Rule set</th>
				<th>Function compile time</th>
				<th>Samples</th>
				<th>Running total</th>
				<th>Max</th>
				<th>Samples with children</th>
				<th>Running total with children</th>
				<th>Max with children</th>
			</tr>
			<xsl:for-each select="stats:Action">
				<tr>
					<td><xsl:value-of select="@name"/></td>
					<td><xsl:value-of select="@parent"/></td>
					<td><xsl:value-of select="stats:FunctionCompileTime"/></td>
					<xsl:for-each select="stats:Timing">
						<xsl:call-template name="Timing"/>
					</xsl:for-each>
					<xsl:for-each select="stats:TimingWithChildren">
						<xsl:call-template name="Timing"/>
					</xsl:for-each>
				</tr>
			</xsl:for-each>
		</table>
	</xsl:template>

	<xsl:template match="stats:CalculationFields">
		<h3><xsl:value-of select="$CalculatedFieldsTitle"/></h3>
		<table border="1">
			<tr>
				<th>Name</th>
				<th>Parent</th>
				<th>Function compile time</th>
				<th>Samples</th>
				<th>Running total</th>
				<th>Max</th>
			</tr>
			<xsl:for-each select="stats:CalculationField">
				<tr>
					<td><xsl:value-of select="@name"/></td>
					<td><xsl:value-of select="@parent"/></td>
					<td><xsl:value-of select="stats:FunctionCompileTime"/></td>
					<xsl:for-each select="stats:Timing">
						<xsl:call-template name="Timing"/>
					</xsl:for-each>
				</tr>
			</xsl:for-each>
		</table>
	</xsl:template>

	<!-- One table of named external calls (ExternalData, ExternalMethod, ...), each with its Timing; none gives no section. -->
	<xsl:template name="ExternalCalls">
		<xsl:param name="title"/>
		<xsl:param name="calls"/>
		<xsl:if test="$calls">
			<h3><xsl:value-of select="$title"/></h3>
			<table border="1">
				<tr>
					<th>Name</th>
					<th>Samples</th>
					<th>Running total</th>
					<th>Max</th>
				</tr>
				<xsl:for-each select="$calls">
					<tr>
						<td><xsl:value-of select="@name"/></td>
						<xsl:for-each select="stats:Timing">
							<xsl:call-template name="Timing"/>
						</xsl:for-each>
					</tr>
				</xsl:for-each>
			</table>
		</xsl:if>
	</xsl:template>

	<!-- The three cells of a timing element (ExecStatInfo.WriteXml): sample count, running total and max. -->
	<xsl:template name="Timing">
		<td><xsl:value-of select="@sampleCount"/></td>
		<td><xsl:value-of select="@runningTotal"/></td>
		<td><xsl:value-of select="@max"/></td>
	</xsl:template>
</xsl:stylesheet>
