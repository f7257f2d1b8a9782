<?xml version="1.0" encoding="utf-8"?>
<!--
  The report styles: the list the program offers (allelin:ReportStyles, each Style's Name as shown and its Source),
  and the FlowDocument resources of the chosen Source (/ALLELINReport/ReportInfo/@Resource) that the report
  templates include. The "Quest" source adds the per-family style keys that the report sections name.
-->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:msxsl="urn:schemas-microsoft-com:xslt"
                xmlns:allelin="urn:schemas-quest-com"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml"
                exclude-result-prefixes="msxsl allelin">

  <allelin:ReportStyles>
    <allelin:Style Name="Classic" Source="Classic" />
    <allelin:Style Name="Contemporary" Source="Contemporary" />
    <allelin:Style Name="Eco" Source="Eco" />
    <allelin:Style Name="PELDERIO" Source="Quest" />
  </allelin:ReportStyles>

  <xsl:template name="ReportResources">
    <xsl:variable name="resource" select="/ALLELINReport/ReportInfo/@Resource" />
    <xsl:variable name="family" select="/ALLELINReport/ReportInfo/@DeviceFamily" />
    <xsl:variable name="headerBrush">
      <xsl:choose>
        <xsl:when test="$resource = 'Contemporary'">#FF4D4D4D</xsl:when>
        <xsl:when test="$resource = 'Eco'">#FF3B7A3B</xsl:when>
        <xsl:when test="$resource = 'Quest'">#FF8C1C1C</xsl:when>
        <xsl:otherwise>#FF1F4E79</xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:variable name="rowBrush">
      <xsl:choose>
        <xsl:when test="$resource = 'Contemporary'">#FFEDEDED</xsl:when>
        <xsl:when test="$resource = 'Eco'">#FFE6F2E6</xsl:when>
        <xsl:when test="$resource = 'Quest'">#FFF6E6E6</xsl:when>
        <xsl:otherwise>#FFDDEBF7</xsl:otherwise>
      </xsl:choose>
    </xsl:variable>

    <FlowDocument.Resources>
      <Style x:Key="ReportTitleStyle" TargetType="Paragraph">
        <Setter Property="FontSize" Value="20" />
        <Setter Property="FontWeight" Value="Bold" />
        <Setter Property="Foreground" Value="{$headerBrush}" />
      </Style>
      <Style x:Key="SectionTitleStyle" TargetType="Paragraph">
        <Setter Property="FontSize" Value="15" />
        <Setter Property="FontWeight" Value="Bold" />
        <Setter Property="Foreground" Value="{$headerBrush}" />
        <Setter Property="Margin" Value="0,14,0,4" />
      </Style>
      <Style x:Key="ItemTitleStyle" TargetType="Paragraph">
        <Setter Property="FontWeight" Value="Bold" />
        <Setter Property="Margin" Value="0,8,0,2" />
      </Style>
      <Style x:Key="TableRowHeaderStyle" TargetType="TableCell">
        <Setter Property="Background" Value="{$headerBrush}" />
        <Setter Property="Foreground" Value="White" />
        <Setter Property="FontWeight" Value="Bold" />
        <Setter Property="Padding" Value="4,2" />
      </Style>
      <Style x:Key="TableRowHeader2Style" TargetType="TableCell" BasedOn="{{StaticResource TableRowHeaderStyle}}" />
      <Style x:Key="TableRowHeaderRotatedStyle" TargetType="TableCell" BasedOn="{{StaticResource TableRowHeaderStyle}}" />
      <Style x:Key="MOHeader1Style" TargetType="TableCell" BasedOn="{{StaticResource TableRowHeaderStyle}}" />
      <Style x:Key="MOHeader2Style" TargetType="TableCell" BasedOn="{{StaticResource TableRowHeaderStyle}}" />
      <Style x:Key="MOHeader3Style" TargetType="TableCell" BasedOn="{{StaticResource TableRowHeaderStyle}}" />
      <Style x:Key="CellWhiteStyle" TargetType="TableCell">
        <Setter Property="Background" Value="White" />
        <Setter Property="Padding" Value="4,1" />
      </Style>
      <Style x:Key="CellBlueStyle" TargetType="TableCell" BasedOn="{{StaticResource CellWhiteStyle}}">
        <Setter Property="Background" Value="{$rowBrush}" />
      </Style>
      <Style x:Key="ParagraphDateChangeMarkerStyle" TargetType="Paragraph">
        <Setter Property="FontWeight" Value="Bold" />
      </Style>
      <xsl:if test="$resource = 'Quest'">
        <Style x:Key="TableRowHeader{$family}Style" TargetType="TableCell" BasedOn="{{StaticResource TableRowHeaderStyle}}" />
        <Style x:Key="TableRowHeader2{$family}Style" TargetType="TableCell" BasedOn="{{StaticResource TableRowHeaderStyle}}" />
        <Style x:Key="TableRowHeaderRotated{$family}Style" TargetType="TableCell" BasedOn="{{StaticResource TableRowHeaderStyle}}" />
        <Style x:Key="Cell{$family}Style" TargetType="TableCell" BasedOn="{{StaticResource CellBlueStyle}}" />
        <Style x:Key="ParagraphDateChangeMarker{$family}Style" TargetType="Paragraph" BasedOn="{{StaticResource ParagraphDateChangeMarkerStyle}}" />
      </xsl:if>
    </FlowDocument.Resources>
  </xsl:template>
</xsl:stylesheet>
