<?xml version="1.0" encoding="utf-8"?>
<!-- The summary session report: the general data and information sections of the default report. -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">

  <xsl:import href="SessionReportDefault.xslt" />

  <xsl:param name="ReportTitle" select="'Session Summary'" />

  <xsl:template match="Section[not(@Type = 'MIREVEX.ReportDefinition.GeneralDataPanelReportSection' or @Type = 'MIREVEX.ReportDefinition.InformationPanelReportSection')]" />
</xsl:stylesheet>
