@msiexec /i "%~dp0%~1 Installer.msi" /qn || exit /b
@if "%~2"=="/launch" start "" "%ProgramW6432%\BRIVERIA\%~1\%~1.exe"
