@msiexec /x "%~2" /qn
