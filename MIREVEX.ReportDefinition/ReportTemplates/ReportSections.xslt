<?xml version="1.0" encoding="utf-8"?>
<!--
  The sections a report made from a template can hold, in their order: each names the panel that fills it
  (Name), the report section class built for it (Type), its title (Display) and whether the quick report
  leaves it out (QuickReport="False": its panel fills it on the Report tab only). Elements choose what a section
  shows where its class reads them.
-->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:allelin="urn:schemas-quest-com"
                exclude-result-prefixes="allelin">

  <allelin:Section Name="Information Panel" Type="MIREVEX.ReportDefinition.InformationPanelReportSection" Display="Information">
    <!-- The information panel's fields, by the names it keeps them under. -->
    <allelin:Element Field="Name" />
    <allelin:Element Field="Comments" />
    <allelin:Element Field="Start Time" />
    <allelin:Element Field="Stop Time" />
    <allelin:Element Field="Run Time" />
    <allelin:Element Field="Device Name" />
    <allelin:Element Field="Serial Number" />
    <allelin:Element Field="Model Type" />
    <allelin:Element Field="Device Firmware Rev" />
    <allelin:Element Field="UserName" />
    <allelin:Element Field="Location" />
    <allelin:Element Field="CompanyName" />
    <allelin:Element Field="Description" />
  </allelin:Section>
  <allelin:Section Name="General Data Panel" Type="MIREVEX.ReportDefinition.GeneralDataPanelReportSection" Display="General Data">
    <!-- The dosimeters, meter by meter as the noise roster shows them: setting, levels, dose, TWA and criterion level
         (NoisePro keeps its levels unfiltered, Edge under filter OFF). -->
    <allelin:Element Family="Acoustic" Category="P" ID="117" Name="Setting Name" Meter="0" Model="NoisePro Edge" />
    <allelin:Element Family="Acoustic" Category="M" ID="3" Name="Lavg" Meter="0" Model="NoisePro" />
    <allelin:Element Family="Acoustic" Category="M" ID="3" Name="Lavg" Meter="0" Filter="OFF" Model="Edge" />
    <allelin:Element Family="Acoustic" Category="M" ID="8" Name="Leq" Meter="0" Model="NoisePro" />
    <allelin:Element Family="Acoustic" Category="M" ID="8" Name="Leq" Meter="0" Filter="OFF" Model="Edge" />
    <allelin:Element Family="Acoustic" Category="M" ID="1" Name="Dose" Meter="0" Model="NoisePro" />
    <allelin:Element Family="Acoustic" Category="M" ID="1" Name="Dose" Meter="0" Filter="OFF" Model="Edge" />
    <allelin:Element Family="Acoustic" Category="M" ID="11" Name="TWA" Meter="0" Model="NoisePro" />
    <allelin:Element Family="Acoustic" Category="M" ID="11" Name="TWA" Meter="0" Filter="OFF" Model="Edge" />
    <allelin:Element Family="Acoustic" Category="P" ID="19" Name="Criterion Level" Meter="0" Model="NoisePro Edge" />
    <allelin:Element Family="Acoustic" Category="P" ID="117" Name="Setting Name" Meter="1" Model="NoisePro Edge" />
    <allelin:Element Family="Acoustic" Category="M" ID="3" Name="Lavg" Meter="1" Model="NoisePro" />
    <allelin:Element Family="Acoustic" Category="M" ID="3" Name="Lavg" Meter="1" Filter="OFF" Model="Edge" />
    <allelin:Element Family="Acoustic" Category="M" ID="8" Name="Leq" Meter="1" Model="NoisePro" />
    <allelin:Element Family="Acoustic" Category="M" ID="8" Name="Leq" Meter="1" Filter="OFF" Model="Edge" />
    <allelin:Element Family="Acoustic" Category="M" ID="1" Name="Dose" Meter="1" Model="NoisePro" />
    <allelin:Element Family="Acoustic" Category="M" ID="1" Name="Dose" Meter="1" Filter="OFF" Model="Edge" />
    <allelin:Element Family="Acoustic" Category="M" ID="11" Name="TWA" Meter="1" Model="NoisePro" />
    <allelin:Element Family="Acoustic" Category="M" ID="11" Name="TWA" Meter="1" Filter="OFF" Model="Edge" />
    <allelin:Element Family="Acoustic" Category="P" ID="19" Name="Criterion Level" Meter="1" Model="NoisePro Edge" />
    <allelin:Element Family="Acoustic" Category="P" ID="117" Name="Setting Name" Meter="2" Model="NoisePro Edge" />
    <allelin:Element Family="Acoustic" Category="M" ID="3" Name="Lavg" Meter="2" Model="NoisePro" />
    <allelin:Element Family="Acoustic" Category="M" ID="3" Name="Lavg" Meter="2" Filter="OFF" Model="Edge" />
    <allelin:Element Family="Acoustic" Category="M" ID="8" Name="Leq" Meter="2" Model="NoisePro" />
    <allelin:Element Family="Acoustic" Category="M" ID="8" Name="Leq" Meter="2" Filter="OFF" Model="Edge" />
    <allelin:Element Family="Acoustic" Category="M" ID="1" Name="Dose" Meter="2" Model="NoisePro" />
    <allelin:Element Family="Acoustic" Category="M" ID="1" Name="Dose" Meter="2" Filter="OFF" Model="Edge" />
    <allelin:Element Family="Acoustic" Category="M" ID="11" Name="TWA" Meter="2" Model="NoisePro" />
    <allelin:Element Family="Acoustic" Category="M" ID="11" Name="TWA" Meter="2" Filter="OFF" Model="Edge" />
    <allelin:Element Family="Acoustic" Category="P" ID="19" Name="Criterion Level" Meter="2" Model="NoisePro Edge" />
    <allelin:Element Family="Acoustic" Category="P" ID="117" Name="Setting Name" Meter="3" Model="NoisePro Edge" />
    <allelin:Element Family="Acoustic" Category="M" ID="3" Name="Lavg" Meter="3" Model="NoisePro" />
    <allelin:Element Family="Acoustic" Category="M" ID="8" Name="Leq" Meter="3" Model="NoisePro" />
    <allelin:Element Family="Acoustic" Category="M" ID="1" Name="Dose" Meter="3" Model="NoisePro" />
    <allelin:Element Family="Acoustic" Category="M" ID="11" Name="TWA" Meter="3" Model="NoisePro" />
    <allelin:Element Family="Acoustic" Category="P" ID="19" Name="Criterion Level" Meter="3" Model="NoisePro Edge" />
    <!-- The sound level meters, meter by meter as the sound roster shows them (the first meter under filter OFF). -->
    <allelin:Element Family="Acoustic" Category="M" ID="3" Name="Lavg" Meter="0" Filter="OFF" Model="SoundPro" />
    <allelin:Element Family="Acoustic" Category="M" ID="8" Name="Leq" Meter="0" Filter="OFF" Model="SoundPro" />
    <allelin:Element Family="Acoustic" Category="P" ID="12" Name="Exchange Rate" Meter="0" Model="SoundPro" />
    <allelin:Element Family="Acoustic" Category="P" ID="13" Name="Response" Meter="0" Model="SoundPro" />
    <allelin:Element Family="Acoustic" Category="M" ID="3" Name="Lavg" Meter="1" Model="SoundPro" />
    <allelin:Element Family="Acoustic" Category="M" ID="8" Name="Leq" Meter="1" Model="SoundPro" />
    <allelin:Element Family="Acoustic" Category="P" ID="12" Name="Exchange Rate" Meter="1" Model="SoundPro" />
    <allelin:Element Family="Acoustic" Category="P" ID="13" Name="Response" Meter="1" Model="SoundPro" />
    <!-- The heat-stress monitors: each sensor bar's averages; the body temperature monitor's highest temperatures. -->
    <allelin:Element Family="HeatStress" Category="M" ID="98" Name="WBGT Indoor Average" Meter="0" />
    <allelin:Element Family="HeatStress" Category="M" ID="103" Name="WBGT Outdoor Average" Meter="0" />
    <allelin:Element Family="HeatStress" Category="M" ID="88" Name="Dry Bulb Average" Meter="0" />
    <allelin:Element Family="HeatStress" Category="M" ID="83" Name="Wet Bulb Average" Meter="0" />
    <allelin:Element Family="HeatStress" Category="M" ID="93" Name="Globe Average" Meter="0" />
    <allelin:Element Family="HeatStress" Category="M" ID="113" Name="Humidity Average" Meter="0" />
    <allelin:Element Family="HeatStress" Category="M" ID="98" Name="WBGT Indoor Average" Meter="1" />
    <allelin:Element Family="HeatStress" Category="M" ID="103" Name="WBGT Outdoor Average" Meter="1" />
    <allelin:Element Family="HeatStress" Category="M" ID="88" Name="Dry Bulb Average" Meter="1" />
    <allelin:Element Family="HeatStress" Category="M" ID="83" Name="Wet Bulb Average" Meter="1" />
    <allelin:Element Family="HeatStress" Category="M" ID="93" Name="Globe Average" Meter="1" />
    <allelin:Element Family="HeatStress" Category="M" ID="113" Name="Humidity Average" Meter="1" />
    <allelin:Element Family="HeatStress" Category="M" ID="98" Name="WBGT Indoor Average" Meter="2" />
    <allelin:Element Family="HeatStress" Category="M" ID="103" Name="WBGT Outdoor Average" Meter="2" />
    <allelin:Element Family="HeatStress" Category="M" ID="88" Name="Dry Bulb Average" Meter="2" />
    <allelin:Element Family="HeatStress" Category="M" ID="83" Name="Wet Bulb Average" Meter="2" />
    <allelin:Element Family="HeatStress" Category="M" ID="93" Name="Globe Average" Meter="2" />
    <allelin:Element Family="HeatStress" Category="M" ID="113" Name="Humidity Average" Meter="2" />
    <allelin:Element Family="HeatStress" Category="M" ID="420" Name="Ear Temperature Max" Meter="0" />
    <allelin:Element Family="HeatStress" Category="M" ID="421" Name="Mold Temperature Max" Meter="0" />
    <allelin:Element Family="HeatStress" Category="M" ID="422" Name="Oral Temperature Max" Meter="0" />
  </allelin:Section>
  <allelin:Section Name="Statistics Table" Type="MIREVEX.ReportDefinition.StatisticsTablePanelReportSection" Display="Statistics Table">
    <!-- The one entry that the statistics table fills. -->
    <allelin:Element ID="0" />
  </allelin:Section>
  <allelin:Section Name="Statistics Chart" Type="MIREVEX.ReportDefinition.ChartPanelReportSection" Display="Statistics Chart" />
  <allelin:Section Name="Exceedance Chart" Type="MIREVEX.ReportDefinition.ChartPanelReportSection" Display="Exceedance Chart" />
  <allelin:Section Name="Projected Dose" Type="MIREVEX.ReportDefinition.ProjectedDataPanelReportSection" Display="Projected Dose" />
  <allelin:Section Name="Projected TWA" Type="MIREVEX.ReportDefinition.ProjectedDataPanelReportSection" Display="Projected TWA" />
  <allelin:Section Name="&quot;What If&quot; Data Panel" Type="MIREVEX.ReportDefinition.WhatIfPanelReportSection" Display="&quot;What If&quot; Data" QuickReport="False" />
  <allelin:Section Name="Stay Time Data" Type="MIREVEX.ReportDefinition.StayTimePanelReportSection" Display="Stay Time Data" QuickReport="False" />
  <allelin:Section Name="Thermal Comfort Data" Type="MIREVEX.ReportDefinition.ThermalComfortPanelReportSection" Display="Thermal Comfort Data" QuickReport="False" />
  <allelin:Section Name="Criteria Curves" Type="MIREVEX.ReportDefinition.CriteriaCurvesReportSection" Display="Criteria Curves" QuickReport="False">
    <allelin:Element ID="0" CurveName="NC" UseTangency="False" />
  </allelin:Section>
  <allelin:Section Name="T60 Averages Table" Type="MIREVEX.ReportDefinition.ReverbTimePanelReportSection" Display="T60 Averages Table" QuickReport="False" />
  <allelin:Section Name="T60 Table" Type="MIREVEX.ReportDefinition.ReverbTimePanelReportSection" Display="T60 Table" QuickReport="False" />
  <allelin:Section Name="Reverb RT60 Summary Chart" Type="MIREVEX.ReportDefinition.ChartPanelReportSection" Display="Reverb RT60 Summary Chart" QuickReport="False" />
  <allelin:Section Name="Reverb Decay Curve Chart" Type="MIREVEX.ReportDefinition.ChartPanelReportSection" Display="Reverb Decay Curve Chart" QuickReport="False" />
  <allelin:Section Name="Filter Summary Chart" Type="MIREVEX.ReportDefinition.ChartPanelReportSection" Display="Filter Summary Chart" />
  <allelin:Section Name="Spectral Chart" Type="MIREVEX.ReportDefinition.ChartPanelReportSection" Display="Spectral Chart" />
  <allelin:Section Name="Spectral Filter Chart" Type="MIREVEX.ReportDefinition.ChartPanelReportSection" Display="Spectral Filter Chart" QuickReport="False" />
  <allelin:Section Name="Logged Data Chart" Type="MIREVEX.ReportDefinition.LoggedDataChartPanelReportSection" Display="Logged Data Chart" />
  <allelin:Section Name="Logged Data Table" Type="MIREVEX.ReportDefinition.LoggedDataTablePanelReportSection" Display="Logged Data Table">
    <!-- The columns of the logged data table and the lines of the logged data chart; a level kept unfiltered or under
         filter OFF is found with the filter NotSpecified. -->
    <allelin:Element Family="Acoustic" ID="7" Name="Lpk" Meter="-1" Filter="NotSpecified" />
    <allelin:Element Family="Acoustic" ID="3" Name="Lavg" Meter="0" Filter="NotSpecified" />
    <allelin:Element Family="Acoustic" ID="8" Name="Leq" Meter="0" Filter="NotSpecified" />
    <allelin:Element Family="Acoustic" ID="7" Name="Lpk" Meter="0" Filter="NotSpecified" />
    <allelin:Element Family="Acoustic" ID="3" Name="Lavg" Meter="1" Filter="NotSpecified" />
    <allelin:Element Family="Acoustic" ID="8" Name="Leq" Meter="1" Filter="NotSpecified" />
    <allelin:Element Family="Acoustic" ID="7" Name="Lpk" Meter="1" Filter="NotSpecified" />
    <allelin:Element Family="Acoustic" ID="3" Name="Lavg" Meter="2" Filter="NotSpecified" />
    <allelin:Element Family="Acoustic" ID="8" Name="Leq" Meter="2" Filter="NotSpecified" />
    <allelin:Element Family="Acoustic" ID="7" Name="Lpk" Meter="2" Filter="NotSpecified" />
    <allelin:Element Family="Acoustic" ID="3" Name="Lavg" Meter="3" Filter="NotSpecified" />
    <allelin:Element Family="Acoustic" ID="8" Name="Leq" Meter="3" Filter="NotSpecified" />
    <allelin:Element Family="HeatStress" ID="139" Name="WBGT Indoor" Meter="0" Filter="NotSpecified" />
    <allelin:Element Family="HeatStress" ID="140" Name="WBGT Outdoor" Meter="0" Filter="NotSpecified" />
    <allelin:Element Family="HeatStress" ID="139" Name="WBGT Indoor" Meter="1" Filter="NotSpecified" />
    <allelin:Element Family="HeatStress" ID="140" Name="WBGT Outdoor" Meter="1" Filter="NotSpecified" />
    <allelin:Element Family="HeatStress" ID="139" Name="WBGT Indoor" Meter="2" Filter="NotSpecified" />
    <allelin:Element Family="HeatStress" ID="140" Name="WBGT Outdoor" Meter="2" Filter="NotSpecified" />
    <allelin:Element Family="HeatStress" ID="417" Name="Ear Temperature" Meter="0" Filter="NotSpecified" />
  </allelin:Section>
  <allelin:Section Name="Calibration History" Type="MIREVEX.ReportDefinition.CalibrationHistoryPanelReportSection" Display="Calibration History" />
</xsl:stylesheet>
