<?xml version="1.0" encoding="utf-8"?>
<!--
  The sections a report made from a template can hold, in their order: each names the panel that fills it
  (Name), the report section class built for it (Type), its title (Display) and whether the quick report
  leaves it out (QuickReport="False"). Elements choose what a section shows where its class reads them.
-->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:allelin="urn:schemas-quest-com"
                exclude-result-prefixes="allelin">

  <allelin:Section Name="Information Panel" Type="MIREVEX.ReportDefinition.InformationPanelReportSection" Display="Information" />
  <allelin:Section Name="General Data Panel" Type="MIREVEX.ReportDefinition.GeneralDataPanelReportSection" Display="General Data" />
  <allelin:Section Name="Statistics Table" Type="MIREVEX.ReportDefinition.StatisticsTablePanelReportSection" Display="Statistics Table" />
  <allelin:Section Name="Statistics Chart" Type="MIREVEX.ReportDefinition.ChartPanelReportSection" Display="Statistics Chart" />
  <allelin:Section Name="Exceedance Chart" Type="MIREVEX.ReportDefinition.ChartPanelReportSection" Display="Exceedance Chart" />
  <allelin:Section Name="Projected Dose" Type="MIREVEX.ReportDefinition.ProjectedDataPanelReportSection" Display="Projected Dose" />
  <allelin:Section Name="Projected TWA" Type="MIREVEX.ReportDefinition.ProjectedDataPanelReportSection" Display="Projected TWA" />
  <allelin:Section Name="&quot;What If&quot; Data Panel" Type="MIREVEX.ReportDefinition.WhatIfPanelReportSection" Display="&quot;What If&quot; Data" />
  <allelin:Section Name="Stay Time Data" Type="MIREVEX.ReportDefinition.StayTimePanelReportSection" Display="Stay Time Data" />
  <allelin:Section Name="Thermal Comfort Data" Type="MIREVEX.ReportDefinition.ThermalComfortPanelReportSection" Display="Thermal Comfort Data" />
  <allelin:Section Name="Criteria Curves" Type="MIREVEX.ReportDefinition.CriteriaCurvesReportSection" Display="Criteria Curves">
    <allelin:Element ID="0" CurveName="NC" UseTangency="False" />
  </allelin:Section>
  <allelin:Section Name="T60 Averages Table" Type="MIREVEX.ReportDefinition.ReverbTimePanelReportSection" Display="T60 Averages Table" />
  <allelin:Section Name="T60 Table" Type="MIREVEX.ReportDefinition.ReverbTimePanelReportSection" Display="T60 Table" />
  <allelin:Section Name="Reverb RT60 Summary Chart" Type="MIREVEX.ReportDefinition.ChartPanelReportSection" Display="Reverb RT60 Summary Chart" />
  <allelin:Section Name="Reverb Decay Curve Chart" Type="MIREVEX.ReportDefinition.ChartPanelReportSection" Display="Reverb Decay Curve Chart" />
  <allelin:Section Name="Filter Summary Chart" Type="MIREVEX.ReportDefinition.ChartPanelReportSection" Display="Filter Summary Chart" />
  <allelin:Section Name="Spectral Chart" Type="MIREVEX.ReportDefinition.ChartPanelReportSection" Display="Spectral Chart" />
  <allelin:Section Name="Spectral Filter Chart" Type="MIREVEX.ReportDefinition.ChartPanelReportSection" Display="Spectral Filter Chart" />
  <allelin:Section Name="Logged Data Chart" Type="MIREVEX.ReportDefinition.LoggedDataChartPanelReportSection" Display="Logged Data Chart" />
  <allelin:Section Name="Logged Data Table" Type="MIREVEX.ReportDefinition.LoggedDataTablePanelReportSection" Display="Logged Data Table" />
  <allelin:Section Name="Calibration History" Type="MIREVEX.ReportDefinition.CalibrationHistoryPanelReportSection" Display="Calibration History" />
</xsl:stylesheet>
