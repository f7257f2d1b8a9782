<?xml version="1.0" encoding="utf-8"?>
<!-- The printout session report: every section of the default report, without the charts. -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">

  <xsl:import href="SessionReportDefault.xslt" />

  <xsl:param name="ReportTitle" select="'Dosimetry Printout'" />

  <xsl:template match="Item[@Image]" />
</xsl:stylesheet>
