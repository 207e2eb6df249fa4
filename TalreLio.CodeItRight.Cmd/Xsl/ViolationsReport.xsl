<?xml version="1.0" encoding="utf-8"?>
<!-- The violations report (RulesCollection.ExportToXml) as an HTML page: the command line's /outHtml
     without /outXsl reads this file from <InstalledAppPath>\Xsl. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes" />
  <xsl:template match="/CodeItRightReport">
    <html>
      <head>
        <title>Violations report: <xsl:value-of select="Violations/@solution" /></title>
      </head>
      <body>
        <h1>Violations report: <xsl:value-of select="Violations/@solution" /></h1>
        <p>Date: <xsl:value-of select="Violations/@date" />; profile: <xsl:value-of select="@profile" />; severity threshold: <xsl:value-of select="@severityThreshold" />; violations: <xsl:value-of select="count(Violations/Violation)" /></p>
        <table border="1">
          <tr>
            <th>Rule</th>
            <th>Title</th>
            <th>Severity</th>
            <th>Project</th>
            <th>File</th>
            <th>Line</th>
            <th>Description</th>
          </tr>
          <xsl:for-each select="Violations/Violation">
            <tr>
              <td><xsl:value-of select="@ruleID" /></td>
              <td><xsl:value-of select="Title" /></td>
              <td><xsl:value-of select="Severity" /></td>
              <td><xsl:value-of select="ProjectName" /></td>
              <td><xsl:value-of select="FilePath" /></td>
              <td><xsl:value-of select="LineNumber" /></td>
              <td><xsl:value-of select="ViolationDescription" /></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
