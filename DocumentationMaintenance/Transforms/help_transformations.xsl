<?xml version="1.0" encoding="utf-8"?>
<!-- The help build's main topic transform did not ship: in its plainest form it copies the topic as it stands.
     The build copies it into the unpacked HTML Help template as Theme\transforms\main_sandcastle.xsl. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()" />
    </xsl:copy>
  </xsl:template>
</xsl:stylesheet>
