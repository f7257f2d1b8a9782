<?xml version="1.0" encoding="utf-8"?>
<!--
  The default session report: turns the report XML (ALLELINReport.ExtractAsXML) into a FlowDocument.
  Each section gets its title and its items: tables written by the sections (@Table, @Table2), chart images
  (@Image), value tables (Head/Data), filter summaries (Filter) and name/value rows (the other items).
-->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:msxsl="urn:schemas-microsoft-com:xslt"
                xmlns:allelin="urn:schemas-quest-com"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml"
                exclude-result-prefixes="msxsl allelin">

  <xsl:include href="ReportStyles.xslt" />

  <xsl:output method="xml" indent="no" omit-xml-declaration="yes" />

  <xsl:param name="ReportTitle" select="'Session Report'" />

  <xsl:template match="/ALLELINReport">
    <FlowDocument FontFamily="Verdana" FontSize="11" PagePadding="48" ColumnWidth="10000">
      <xsl:call-template name="ReportResources" />
      <Paragraph Style="{{StaticResource ReportTitleStyle}}">
        <xsl:value-of select="$ReportTitle" />
        <xsl:if test="ReportInfo/@DeviceFamily != ''">
          <xsl:value-of select="concat(' - ', ReportInfo/@DeviceFamily)" />
        </xsl:if>
      </Paragraph>
      <xsl:apply-templates select="Section" />
    </FlowDocument>
  </xsl:template>

  <xsl:template match="Section">
    <Section Tag="{@Name}">
      <Paragraph Style="{{StaticResource SectionTitleStyle}}">
        <xsl:value-of select="@Display" />
        <xsl:if test="@SessionOrStudyName != ''">
          <xsl:value-of select="concat(' (', @SessionOrStudyName, ')')" />
        </xsl:if>
      </Paragraph>
      <xsl:apply-templates select="*" />
      <xsl:if test="Item[not(@Table or @Image or Head or Filter)]">
        <Table CellSpacing="0">
          <TableRowGroup>
            <xsl:apply-templates select="Item[not(@Table or @Image or Head or Filter)]" mode="row" />
          </TableRowGroup>
        </Table>
      </xsl:if>
      <xsl:if test="Item/Filter">
        <xsl:call-template name="FilterSummary" />
      </xsl:if>
    </Section>
  </xsl:template>

  <!-- Tables that the section wrote to files, with the item's other values above them. -->
  <xsl:template match="Item[@Table]">
    <xsl:if test="@Title != ''">
      <Paragraph Style="{{StaticResource ItemTitleStyle}}"><xsl:value-of select="@Title" /></Paragraph>
    </xsl:if>
    <xsl:for-each select="@*[not(name() = 'Title' or name() = 'Display' or name() = 'Table' or name() = 'Table2')]">
      <Paragraph Margin="0"><xsl:value-of select="concat(name(), ': ', .)" /></Paragraph>
    </xsl:for-each>
    <xsl:if test="@Table2">
      <xsl:copy-of select="document(@Table2)" />
    </xsl:if>
    <xsl:copy-of select="document(@Table)" />
  </xsl:template>

  <xsl:template match="Item[@Image]">
    <xsl:if test="@Title != ''">
      <Paragraph Style="{{StaticResource ItemTitleStyle}}"><xsl:value-of select="@Title" /></Paragraph>
    </xsl:if>
    <BlockUIContainer>
      <Image Source="{@Image}" Width="{@ImageWidth}" Height="{@ImageHeight}" Stretch="Uniform" />
    </BlockUIContainer>
  </xsl:template>

  <!-- Statistics and exceedance tables: a head row and data rows of space-separated values. -->
  <xsl:template match="Item[Head]">
    <Paragraph Style="{{StaticResource ItemTitleStyle}}"><xsl:value-of select="@Response" /></Paragraph>
    <Table CellSpacing="0">
      <TableRowGroup>
        <TableRow>
          <xsl:call-template name="Cells">
            <xsl:with-param name="values" select="normalize-space(Head/@Values)" />
            <xsl:with-param name="style" select="'{StaticResource TableRowHeaderStyle}'" />
          </xsl:call-template>
        </TableRow>
        <xsl:for-each select="Data">
          <TableRow>
            <xsl:call-template name="Cells">
              <xsl:with-param name="values" select="normalize-space(@Values)" />
              <xsl:with-param name="style">
                <xsl:choose>
                  <xsl:when test="position() mod 2 = 1">{StaticResource CellBlueStyle}</xsl:when>
                  <xsl:otherwise>{StaticResource CellWhiteStyle}</xsl:otherwise>
                </xsl:choose>
              </xsl:with-param>
            </xsl:call-template>
          </TableRow>
        </xsl:for-each>
      </TableRowGroup>
    </Table>
  </xsl:template>

  <!-- Criteria curves: the curve's results, then its charts and values. -->
  <xsl:template match="CurveName">
    <Paragraph Style="{{StaticResource ItemTitleStyle}}">
      <xsl:value-of select="normalize-space(concat(@CurveTitle, ' ', @CriteriaName))" />
    </Paragraph>
    <xsl:if test="@ResultDetailText != ''">
      <Paragraph><xsl:value-of select="@ResultDetailText" /></Paragraph>
    </xsl:if>
    <xsl:apply-templates select="*" />
  </xsl:template>

  <xsl:template match="Item" />

  <!-- A name/value row of the general data, information and calibration history sections. -->
  <xsl:template match="Item" mode="row">
    <xsl:variable name="style">
      <xsl:choose>
        <xsl:when test="position() mod 2 = 1">{StaticResource CellBlueStyle}</xsl:when>
        <xsl:otherwise>{StaticResource CellWhiteStyle}</xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <TableRow>
      <xsl:choose>
        <xsl:when test="@Date">
          <xsl:for-each select="@Date | @Action | @Level | @SerialNumber | @CertificationDate | @Frequency">
            <TableCell Style="{$style}"><Paragraph><xsl:value-of select="." /></Paragraph></TableCell>
          </xsl:for-each>
        </xsl:when>
        <xsl:otherwise>
          <TableCell Style="{$style}">
            <Paragraph>
              <xsl:value-of select="@Label" />
              <xsl:if test="not(@Label)"><xsl:value-of select="@Name" /></xsl:if>
            </Paragraph>
          </TableCell>
          <xsl:if test="@MeterName">
            <TableCell Style="{$style}"><Paragraph><xsl:value-of select="@MeterName" /></Paragraph></TableCell>
          </xsl:if>
          <TableCell Style="{$style}" TextAlignment="Right"><Paragraph><xsl:value-of select="@Display" /></Paragraph></TableCell>
        </xsl:otherwise>
      </xsl:choose>
    </TableRow>
  </xsl:template>

  <!-- The filter summary: a row a measurement, a column a filter. -->
  <xsl:template name="FilterSummary">
    <Table CellSpacing="0">
      <TableRowGroup>
        <TableRow>
          <TableCell Style="{{StaticResource TableRowHeaderStyle}}"><Paragraph /></TableCell>
          <xsl:for-each select="Item[Filter][1]/Filter">
            <TableCell Style="{{StaticResource TableRowHeaderStyle}}"><Paragraph><xsl:value-of select="@Name" /></Paragraph></TableCell>
          </xsl:for-each>
        </TableRow>
        <xsl:for-each select="Item[Filter]">
          <TableRow>
            <TableCell Style="{{StaticResource TableRowHeaderStyle}}"><Paragraph><xsl:value-of select="@Name" /></Paragraph></TableCell>
            <xsl:for-each select="Filter">
              <TableCell Style="{{StaticResource CellWhiteStyle}}" TextAlignment="Right"><Paragraph><xsl:value-of select="@Display" /></Paragraph></TableCell>
            </xsl:for-each>
          </TableRow>
        </xsl:for-each>
      </TableRowGroup>
    </Table>
  </xsl:template>

  <!-- One table cell a space-separated value. -->
  <xsl:template name="Cells">
    <xsl:param name="values" />
    <xsl:param name="style" />
    <xsl:if test="$values != ''">
      <xsl:variable name="first" select="substring-before(concat($values, ' '), ' ')" />
      <TableCell Style="{$style}"><Paragraph><xsl:value-of select="$first" /></Paragraph></TableCell>
      <xsl:call-template name="Cells">
        <xsl:with-param name="values" select="substring-after($values, ' ')" />
        <xsl:with-param name="style" select="$style" />
      </xsl:call-template>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>
