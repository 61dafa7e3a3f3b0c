@msiexec /i "%~dp0%~1 Installer.msi" REINSTALL=ALL REINSTALLMODE=vomus
